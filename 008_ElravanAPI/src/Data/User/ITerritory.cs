/*
 * Territory kinds stored as single ASCII bytes ('*', 'S', 'Y'). TerritoryTypes and
 * UserTerritoryTypes use the same codes, and ITerritory exposes a settable TerritoryType.
 */
using System.ComponentModel;

namespace Elravan.API.Data.User
{
    public enum TerritoryTypes : byte
    {
        NotSet  = (byte)'*',
        State   = (byte)'S',
        Country = (byte)'Y'
    }

    public enum UserTerritoryTypes : byte
    {
        [Description("")]
        NotSet  = (byte)'*',
        State   = (byte)'S',
        Country = (byte)'Y'
    }

    public interface ITerritory : IDataObject
    {
        TerritoryTypes TerritoryType { get; set; }
    }
}
