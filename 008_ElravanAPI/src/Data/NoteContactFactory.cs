/*
 * Creates notes and contacts for a card on behalf of a user, stamped with new ids, creation times
 * and ownership. The type parameters choose the concrete note and contact classes, and each method
 * is virtual so it can be overridden.
 */
using Newtonsoft.Json;
using Elravan.API.Data.User;
using System;

namespace Elravan.API.Data
{
	public class NoteContactFactory<N, C> where N : INote, new()
		where C : IContact, new()
	{
		public virtual N CreateNote(IUserBase user, ICard card, string volume)
		{
			DateTime now = DateTime.UtcNow;
			N note = new N();

			note.RowId = Guid.NewGuid();
			// A user without a firm gets a newly generated Guid as the owner firm.
			note.OwnerFirmGuid = user.FirmGuid ?? Guid.NewGuid();
			note.CardGuid = card?.RowId ?? Guid.Empty;

			note.NoteDate = now;
			note.NoteUserId = user.RowId;
			note.CreateDate = now;
			note.CreateUserId = user.RowId;
			note.Username = user.FullNameLF();

			note.Volume = volume;
			note.IsDeleted = false;

			note.CompanyName = card?.CardName;
			note.CityGuid = card?.CityGuid;
			note.CityName = card?.CityName;
			// A card lacking its own state or country falls back to the values on its linked City,
			// if one is present.
			note.StateGuid = card?.StateGuid ?? (card?.City?.StateGuid);
			note.StateName = card?.StateName ?? (card?.City?.State?.StateName);
			note.CountryGuid = card?.CountryGuid ?? (card?.City?.CountryGuid);
			note.CountryName = card?.CountryName ?? (card?.City?.Country?.CountryName);

			note.Phone = card?.Phone;
			note.Email = card?.Email;

			return note;
		}
		public virtual void SetContact(N note, C contact)
		{
			// A null contact clears the contact fields but leaves the note's phone and email
			// untouched.
			if (contact != null)
			{
				note.Phone = contact.Phone;
				note.Email = contact.Email;
			}

			note.ContactId = contact?.RowId;
			note.ContactName = contact?.ContactName;
			note.ContactFax = contact?.Fax;
			note.ContactTitle = contact?.Title;
		}
		public virtual C CreateContact(IUserBase user, ICard card)
		{
			C contact = new C();
			contact.RowId = Guid.NewGuid();
			contact.CreateDate = DateTimeOffset.Now;
			contact.CreateUserId = user.RowId;
			contact.OwnerFirmGuid = user.FirmGuid ?? Guid.NewGuid();

			contact.CardGuid = card.RowId;
			contact.IsDeleted = false;

			return contact;
		}
	}
}
