using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security;
using System.Net.Http;
using DorvaLix.CMS.API;
using Elravan.API.Data.User;
using Elravan.API.Data.Accounting;
using Elravan.API.Search;
using Elravan.API.EBook;
using Elravan.API.Data.Communication;

namespace Elravan.API.Data
{
    /// <summary>
    /// Data access for the shared core data: favorites, cards, groups, contacts, notes, volumes,
    /// users, messages, products and invoices. Most members are async, but NotesExist, GetVolume,
    /// LogMessage and IsProductInUse are synchronous.
    /// </summary>
    public interface IDatabaseCoreBase
    {
        #region Favorite

        /// <summary>
        /// Gets the favorite for a listing. When userId is null, the lookup is not limited to a
        /// given user.
        /// </summary>
        Task<IFavorite> GetFavorite(Guid listingId, Guid? userId = null);

        /// <summary>
        /// Gets favorites that match the options. An empty result means no matches.
        /// </summary>
        Task<IEnumerable<IFavorite>> GetFavorites(MyFavoritesSearchOptions options);

        /// <summary>
        /// Adds (or removes) a user's favorite
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <param name="isUserCard"></param>
        /// <param name="remove"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<bool> AddFavorite(Guid cardGuid, bool isUserCard, bool remove = false, Guid? userId = null);

        #endregion

        #region Card

        /// <summary>
        /// Gets the listing by it's guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<ICard> GetCardAsync(Guid rowId, bool isUser = false);

        #endregion

        #region Group
        /// <summary>
        /// Gets a card group object by it's guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<ICardGroup> GetGroupAsync(Guid? rowId);

        /// <summary>
        /// Gets user card groups that match the options.
        /// </summary>
        Task<IEnumerable<IUserCardGroup>> FindUserCardGroupsAsync(UserCardGroupSearchOptions options);

        #endregion

        #region UserCardGrouping

        /// <summary>
        /// Lists the groupings that link one card to its groups. A card can belong to several
        /// groups.
        /// </summary>
        Task<IEnumerable<IUserCardGrouping>> GetCardGroupingsAsync(Guid cardId);

        /// <summary>
        /// Deletes a group and reports the outcome in DeleteResults. A null id is accepted by the
        /// signature.
        /// </summary>
        Task<DeleteResults> DeleteGroupAsync(Guid? rowId);

        /// <summary>
        /// Gets the cards inside a group. The grouping options choose the group.
        /// </summary>
        Task<IEnumerable<ICard>> FindCardsInGroupAsync(UserCardGroupingSearchOptions options);

        #endregion

        #region Contact

        /// <summary>
        /// Gets the contacts linked to one note.
        /// </summary>
        Task<IEnumerable<IContact>> GetContactsAsync(Guid noteId);

        /// <summary>
        /// Gets all the contacts for a listing and an 'owner' firm
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <param name="ownerFirmId"></param>
        /// <returns></returns>
        Task<IEnumerable<IContact>> GetContactsForListingAsync(Guid cardGuid, Guid ownerFirmId);

        /// <summary>
        /// Determines if a contact is still being used by notes
        /// </summary>
        /// <param name="contactId"></param>
        /// <returns></returns>
        Task<bool> IsContactInUseAsync(Guid contactId);

        /// <summary>
        /// Gets (a list of) contacts based on the options
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IEnumerable<IContact>> FindContactsAsync(ContactSearchOptions options);

        #endregion

        #region Note

        /// <summary>
        /// Determines if any notes exist for a listing
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <returns></returns>
        bool NotesExist(Guid cardGuid);

        /// <summary>
        /// Gets all the notes for a listing and an 'owner' firm
        /// </summary>
        /// <param name="cardGuid"></param>
        /// <param name="ownerFirmId"></param>
        /// <returns></returns>
        Task<IEnumerable<INote>> GetNotesForCardAsync(Guid cardGuid, Guid ownerFirmId);

        /// <summary>
        /// Gets (a list of) notes based on the options
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IEnumerable<INote>> FindNotesAsync(NoteSearchOptions options);

        #endregion

        #region Volume

        /// <summary>
        /// Gets a single volume that matches a volume letter
        /// </summary>
        /// <param name="volume">Volume letter (A-Z)</param>
        /// <returns></returns>
        IBookVolume GetVolume(string volume);

        /// <summary>
        /// Lists all volumes (only book volumes in use)
        /// </summary>
        /// <param name="currentOnly">Only include current volumes (those in use)</param>
        /// <param name="userId">Do not include volumes already in a users 'my directory'</param>
        /// <returns></returns>
        Task<IEnumerable<IBookVolume>> ListVolumesAsync(bool currentOnly = true, Guid? userId = null);

        #endregion

        #region UserType

        /// <summary>
        /// Gets a list of all the user types
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<IUserType>> GetUserTypesAsync();

        /// <summary>
        /// Gets a user type by it's rowId
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<IUserType> GetUserTypeAsync(Guid? rowId);

        /// <summary>
        /// Gets a dictionary with the count of all users for each user type
        /// </summary>
        /// <returns>Dictionary with the found users</returns>
        Task<Dictionary<Guid, int>> GetUserTypeUserCountAsync();

        #endregion

        #region User

        /// <summary>
        /// Creates a reset password for a user
        /// </summary>
        /// <param name="email"></param>
        /// <param name="endpoint">The endpoint to 'contact' the core API with.</param>
        /// <returns></returns>
        Task<bool> RequestPassword(string email, Uri endpoint);

        /// <summary>
        /// Searches for users based on a set of options
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<List<Search.Result.UserResult>> FindUsersAsync(UserSearchOptions options);

        /// <summary>
        /// Determines if a email address is already in use by a user in the database
        /// </summary>
        /// <param name="email"></param>
        /// <param name="userRowId">Email applies to a specific user</param>
        /// <returns></returns>
        Task<bool> EmailExistsAsync(string email, Guid? userRowId = null);

        /// <summary>
        /// Identifies if a user is still tied to something in the database
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<bool> IsUserInUseAsync(Guid? userId);

        /// <summary>
        /// Gets all users that work for a given company
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        Task<IEnumerable<IUserBase>> GetUsersInCompanyAsync(Guid companyId);

        /// <summary>
        /// Gets a users full name associated to an id that represents a user
        /// </summary>
        /// <param name="userId">Id of the user or member</param>
        /// <param name="lastFirst">Specify the format of the name</param>
        /// <returns></returns>
        Task<String> GetUserFullNameAsync(Guid? userId, bool lastFirst = true);

        /// <summary>
        /// Saves a user to the database
        /// </summary>
        /// <param name="user"></param>
        /// <param name="setUpdated"></param>
        /// <returns></returns>
        Task SaveUserAsync(IUserBase user, bool setUpdated = false);

        /// <summary>
        /// Gets a user based on username or email address
        /// </summary>
        /// <param name="usernameOrEmail"></param>
        /// <returns></returns>
        Task<IUserBase> GetUserAsync(string usernameOrEmail);

        /// <summary>
        /// Gets a user based on username or email address (with the password)
        /// </summary>
        /// <param name="usernameOrEmail"></param>
        /// <param name="password"></param>
        /// <param name="UpdateLastLoginDate"></param>
        /// <returns></returns>
        Task<IUserBase> GetUserAsync(string usernameOrEmail, SecureString password, bool UpdateLastLoginDate = true);

        /// <summary>
        /// Gets a user based on their guid
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        Task<IUserBase> GetUserAsync(Guid rowId);

        /// <summary>
        /// Creates a firm without a location for author and creates a new user object that is tied to that firm
        /// </summary>
        /// <param name="firmIdOverride"></param>
        /// <returns></returns>
        Task<IUserBase> CreateUserForFirmAsync(Guid? firmIdOverride = null);

        #endregion

        #region DirectoryCollection

        /// <summary>
        /// Gets the direcotry volumes for a listing for the current user
        /// </summary>
        /// <param name="listingId"></param>
        /// <returns></returns>
        Task<VolumeCollection> GetVolumesForDirectoryAsync(Guid listingId);

        /// <summary>
        /// Updates all volumes for the users firm
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="users"></param>
        /// <returns></returns>
        Task UpdateDirectoryVolumeAsync(IDirectoryVolume volume, List<IUserBase> users);

        #endregion

        #region Communication

        /// <summary>
        /// Finds (a list of) messages based on the options
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IList<IMessage>> FindMessagesAsync(MessageSearchOptions options);

        /// <summary>
        /// Logs a message that has been read
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isRead"></param>
        /// <returns></returns>
        IUserCommunication LogMessage(IMessage message, bool isRead);

        #endregion

        #region Product

        /// <summary>
        /// Determines if a product is being used by an invoice line item
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        bool IsProductInUse(IProduct product);

        /// <summary>
        /// Finds all products based on valid options passed in
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IEnumerable<IProduct>> FindProductsAsync(ProductOptions options);

        #endregion

        #region Invoice

        /// <summary>
        /// Finds invoice headers with some amount of data from the line items
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        Task<IEnumerable<IHeaderBase>> FindInvoicesAsync(InvoiceSearchOptions options);
        
        /// <summary>
        /// Gets the invoice settings for one firm. Settings are stored per firm, keyed by FirmGuid.
        /// </summary>
        Task<IInvoiceSettings> GetInvoiceSettingsAsync(Guid firmGuid);

        /// <summary>
        /// Saves invoice settings. The bool reports whether the save succeeded.
        /// </summary>
        Task<bool> SaveInvoiceSettingsAsync(IInvoiceSettings settings);
        #endregion
    }
}
