/*
 * Obsolete pairing of a newspaper guid with a state guid.
 */
using System;

namespace Elravan.API.Data
{
    [Obsolete]
    public interface IStateNewspaper : IDataObject
    {
        Guid NewspaperGuid { get; set; }

        Guid StateGuid { get; set; }
    }
}
