/*
 * A card group with a name, display order, active state and color.
 */
namespace Elravan.API.Data
{
    public interface ICardGroup : IDataObject
    {
        string GroupName { get; set; }

        int DisplayOrder { get; set; }

        bool IsActive { get; set; }

        Colors Color { get; set; }
    }
}
