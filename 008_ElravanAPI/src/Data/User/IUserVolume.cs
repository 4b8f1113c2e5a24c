/*
 * IUserWithVolumes<V> adds a get-only Volumes list to IUserBase. IUserVolume adds a settable
 * UserId to IVolumeAndQuantity.
 */
using System;
using System.Collections.Generic;

namespace Elravan.API.Data.User
{
    public interface IUserWithVolumes<V> : IUserBase, IDataObjectCreateModify, IDataObject where V : IUserVolume
    {
        IList<V> Volumes { get; }
    }

    public interface IUserVolume : IVolumeAndQuantity
    {
        Guid UserId { get; set; }
    }
}
