using DorvaLix.Core;
using Elravan.API.Data.User;
using System;
using System.Threading.Tasks;

namespace Elravan.API.Data
{
    /// <summary>
    /// The entry point for one session. It groups the databases and holds the identity and platform
    /// of the current caller.
    /// </summary>
    public interface IDatabaseManager
    {
        /// <summary>
        /// Gets a database object based on the type of data calling it
        /// </summary>
        IDatabaseCoreBase Core { get; }

        /// <summary>
        /// Gets a database object based on the type of data calling it
        /// </summary>
        IDatabaseEBook EBook { get; }

        /// <summary>
        /// The book database for the previous volume. It has the same contract as EBook.
        /// </summary>
        IDatabaseEBook EBookPrevious { get; }

        /// <summary>
        /// The working-copy database.
        /// </summary>
        IDatabaseWorkingCopy WorkingCopy { get; }

        /// <summary>
        /// The log writer for the current session.
        /// </summary>
        IDatabaseLog Log { get; }

        /// <summary>
        /// Gets the current user id of the user login in
        /// </summary>
        Guid UserId { get; }

        /// <summary>
        /// Gets the current firm id based on the firm id login in
        /// </summary>
        Guid? FirmId { get; }

        /// <summary>
        /// Gets the platform that called this database
        /// </summary>
        PlatformCodes PlatformCode { get; }

        /// <summary>
        /// The current user, loaded in full.
        /// </summary>
        IUserBase User { get; }

        /// <summary>
        /// The type of the current user.
        /// </summary>
        IUserType UserType { get; }

        /// <summary>
        /// Gets a card entry based on it's guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="isUserCard"></param>
        /// <returns></returns>
        Task<ICard> GetCardAsync(Guid? rowId, bool isUserCard = false);

        /// <summary>
        /// Gets a card group entry based on it's guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<ICardGroup> GetGroupAsync(Guid? rowId);

        /// <summary>
        /// The letter of the book volume currently in use.
        /// </summary>
        string CurrentVolumeLetter { get; }

    }
}
