/*
 * A dated note written by a user about a card, owned by a firm, with an optional contact and a
 * volume. The note also carries its own company, location and contact fields, with nullable guids
 * beside the location names. Follow-up and completion are each tracked by a nullable date, member
 * id and username.
 */
using System;

namespace Elravan.API.Data
{
    public interface INote : IDataObjectCreateModify, IDataObject
    {
        Guid OwnerFirmGuid { get; set; }

        Guid CardGuid { get; set; }

        bool IsUserCard { get; set; }

        Guid? ContactId { get; set; }

        DateTimeOffset NoteDate { get; set; }

        String NoteText { get; set; }

        Guid NoteUserId { get; set; }

        String Username { get; set; }

        String Volume { get; set; }

        /// <summary>
        /// Follow-up and completion fields may be set independently, since each is separately
        /// nullable.
        /// </summary>
        DateTimeOffset? FollowUpDate { get; set; }

        Guid? FollowUpMemberId { get; set; }

        String FollowUpUsername { get; set; }

        DateTimeOffset? CompleteDate { get; set; }

        Guid? CompleteMemberId { get; set; }

        String CompleteUsername { get; set; }

        Boolean IsDeleted { get; set; }

        String CompanyName { get; set; }

        Guid? CityGuid { get; set; }

        String CityName { get; set; }

        Guid? StateGuid { get; set; }

        String StateName { get; set; }

        Guid? CountryGuid { get; set; }

        String CountryName { get; set; }

        String Phone { get; set; }

        String Email { get; set; }

        String ContactName { get; set; }

        String ContactTitle { get; set; }

        String ContactFax { get; set; }
    }
}
