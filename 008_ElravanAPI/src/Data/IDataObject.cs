using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Represents the simple case of a standard GUID Primary Key.
    /// The getter for the <see cref="RowId"/> must ALWAYS be
    /// non-null and non-empty; it is the developer's responsibility
    /// to ensure the data integrity.
    /// The setter can be 'set' to null or Guid.Empty though,
    /// and the implementing class MUST handle this case
    /// by setting RowId to Guid.NewGuid; e.g. consider this:
    /// RowId = value ?? Guid.NewGuid(); or RowId = value == null || value = Guid.Empty ? Guid.NewGuid() : value;
    /// </summary>
    public interface IDataObject
    {
        /// <summary>
        /// Assigning null or Guid.Empty must produce a new GUID, so reading this property never
        /// returns empty.
        /// </summary>
        Guid RowId { get; set; }
    }
}
