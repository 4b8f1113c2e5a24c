/*
 * A contact person for a card, kept up by an owning firm, with name, title, phone, email, fax,
 * note and volume fields and a deleted flag, plus its base interface's create and modify data.
 */
using System;

namespace Elravan.API.Data
{
    public interface IContact : IDataObjectCreateModify
    {
        /// <summary>
        /// The owner is the one responsible for maintaining this contact.
        /// </summary>
        Guid OwnerFirmGuid { get; set; }

        Guid CardGuid { get; set; }

        string ContactName { get; set; }

        string Title { get; set; }

        string Phone { get; set; }

        string MobilePhone { get; set; }

        string OtherPhone { get; set; }

        string Email { get; set; }

        string Fax { get; set; }

        string Note { get; set; }

        string Volume { get; set; }

        bool IsDeleted { get; set; }
    }
}
