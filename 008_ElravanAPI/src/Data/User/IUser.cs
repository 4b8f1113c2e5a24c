/*
 * Full user contract that joins IUserWithVolumes<V> and IUserBase with lists of sub-accounts,
 * communications and territories. The four type parameters let each implementation fix the
 * concrete element types.
 */
using System;
using System.Collections.Generic;
using DorvaLix.Core;

namespace Elravan.API.Data.User
{
    public interface IUser<V, A, C, T> : IUserWithVolumes<V>, IUserBase, IDataObjectCreateModify, IDataObject
        where V : IUserVolume
        where A : IUserSubAccount
        where C : IUserCommunication
        where T : ITerritory
    {
        IList<A> SubAccounts { get; }

        IList<C> Communication { get; }

        IList<T> TerritoryList { get; }

        V AddUpdateVolume(string volume, int quantity, Guid userId);
    }
}
