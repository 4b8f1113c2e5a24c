using System;

namespace Elravan.API.Data
{
    /// <summary>
    /// Base object for a particular BOOK volume (As determined by the country / state to be printed in)
    /// </summary>
    public interface IVolume
    {
        /// <summary>
        /// Gets or sets the volume letter used to determine what book a listing will appear
        /// </summary>
        String Volume { get; set; }
    }

    /// <summary>
    /// Storage for a listings volume and how many of the volume a user is ordering
    /// </summary>
    public interface IVolumeAndQuantity : IVolume, IDataObjectCreateModify, IDataObject
    {
        /// <summary>
        /// Gets or sets a quantity for that volume
        /// </summary>
        Int32 Quantity { get; set; }
    }
}
