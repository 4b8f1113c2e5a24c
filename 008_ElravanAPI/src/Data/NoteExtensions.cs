/*
 * Derives a note's state, display text and edit rights from its dates and fields, and copies data
 * between notes, contacts, listings and cards. Completion outranks follow-up, which outranks the
 * plain note, and CurrentDate, CurrentUsername and NoteDateString all pick their value in that
 * order. Some methods return null or false for a null note, while others read the note directly
 * and throw.
 */
using DorvaLix.Core;
using Elravan.API.Data.User;
using System;
using System.Text;

namespace Elravan.API.Data
{
	public static class NoteExtensions
	{
		public static DateTimeOffset CurrentDate(this INote note)
		{
			if (note.CompleteDate.HasValue)
				return note.CompleteDate.Value;
			else if (note.FollowUpDate.HasValue)
				return note.FollowUpDate.Value;
			else
				return note.NoteDate;
		}
		/// <summary>
		/// A note is overdue only when its follow-up date has passed against the current UTC time
		/// and no completion date is set. A note without a follow-up date is never overdue.
		/// </summary>
		public static bool IsOverdue(this INote note)
		{
			if ((note != null) && note.FollowUpDate.HasValue)
				if ((note.FollowUpDate < (DateTimeOffset)DateTime.UtcNow) && (!note.CompleteDate.HasValue))
					return true;

			return false;
		}
		public static bool CanComplete(this INote note)
		{
			return note.FollowUpDate.HasValue && !note.IsComplete();
		}
		public static bool IsComplete(this INote note)
		{
			if (note != null)
			{
				if (note.CompleteDate.HasValue)
					return true;
				else if (note.FollowUpDate.HasValue)
				{
					note.IsOverdue();
					return false;
				}
			}

			return false;
		}
		public static bool NeedsFollowup(this INote note)
		{
			if (note != null)
				if (note.FollowUpDate.HasValue && !note.IsComplete())
					return true;

			return false;
		}
		/// <summary>
		/// A follow-up note falls back to its author when FollowUpUsername is blank.
		/// </summary>
		public static string CurrentUsername(this INote note)
		{
			if (note == null)
				return null;
			else if (note.CompleteDate.HasValue)
				return note.CompleteUsername;
			else if (note.FollowUpDate.HasValue)
			{
				if (!string.IsNullOrWhiteSpace(note.FollowUpUsername))
					return note.FollowUpUsername;
				else
					return note.Username;
			}
			else
				return note.Username;
		}
		/// <summary>
		/// Joins city, state and country with the given separators. The country is left out when it
		/// equals "USA" exactly, and that comparison is case-sensitive.
		/// </summary>
		public static string Location(this INote note)
		{
			if (note == null)
				return null;

			StringBuilder location = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(note.CityName))
				location.Append(note.CityName);

			location.AppendToken(note.StateName, ", ");
			if (!"USA".Equals(note.CountryName))
				location.AppendToken(note.CountryName, " ");

			return location.ToString();
		}
		public static string NoteDateString(this INote note)
		{
			if (note == null)
				return null;

			// Converts to local time before formatting as the current culture's short date.
			// CreatedDateAndName, by contrast, formats NoteDate in its stored offset.
			return (note.CompleteDate ?? note.FollowUpDate ?? note.NoteDate).ToLocalTime().ToString("d");
		}
		/// <summary>
		/// Only the owner firm, or the user who wrote the note, may edit it.
		/// </summary>
		public static bool CanEdit(this INote note, IUserBase user)
		{
			return user != null && (note.OwnerFirmGuid == user.FirmGuid || note.NoteUserId == user.RowId);
		}
		public static string CreatedDateAndName(this INote note)
		{
			StringBuilder title = new StringBuilder();
			title.Append(note.NoteDate.ToString("d"));
			title.AppendToken(note.Username, " - ");

			return title.ToString();
		}
		public static string CompletedDateAndName(this INote note)
		{
			StringBuilder title = new StringBuilder();
			if (note.CompleteDate != null)
			{
				title.Append(note.CompleteDate.Value.ToString("d"));
				title.AppendToken(note.CompleteUsername, " - ");
			}

			return title.ToString();
		}
		/// <summary>
		/// Unlike NoteContactFactory.SetContact, a contact whose Email or Phone is null leaves the
		/// note's existing value in place instead of clearing it.
		/// </summary>
		public static void SetContact(this INote note, IContact contact)
		{
			note.ContactId = contact?.RowId;
			note.ContactName = contact?.ContactName;
			note.ContactTitle = contact?.Title;
			note.ContactFax = contact?.Fax;
			
			note.Email = contact?.Email ?? note.Email;
			note.Phone = contact?.Phone ?? note.Phone;
		}
		public static void MarkComplete(this INote note, IUserBase user)
		{
			note.CompleteDate = DateTimeOffset.Now;
			note.CompleteMemberId = user.RowId;
			note.CompleteUsername = user.FullNameLF();
		}
		/// <summary>
		/// Returns true when neither side has a contact. Otherwise all five fields must match, so a
		/// null contact against a note with a ContactId matches only if all five note fields are
		/// blank.
		/// </summary>
		public static bool DoesContactMatch(this INote note, IContact contact)
		{
			if ((contact == null) && !note.ContactId.HasValue)
				return true;

			if (!StringsMatch(note.ContactName, contact?.ContactName)) return false;
			if (!StringsMatch(note.ContactTitle, contact?.Title)) return false;

			if (!StringsMatch(note.Phone, contact?.Phone)) return false;
			if (!StringsMatch(note.ContactFax, contact?.Fax)) return false;
			if (!StringsMatch(note.Email, contact?.Email)) return false;

			return true;
		}

		/// <summary>
		/// Two blank or null strings match. Otherwise trailing whitespace is ignored, but case and
		/// leading whitespace count: "Ann " equals "Ann", while "ann" does not.
		/// </summary>
		private static bool StringsMatch(string a, string b)
		{
			if (string.IsNullOrWhiteSpace(a) && string.IsNullOrWhiteSpace(b))
				return true;

			if ((a == null) || (b == null))
				return false;

			if (a.TrimEnd().Equals(b.TrimEnd()))
				return true;

			return false;
		}
		/// <summary>
		/// Copies identity and location only; phone, email and contact fields keep their values.
		/// </summary>
		public static void SetListing(this INote note, IDirectory listing)
		{
			note.CardGuid = listing.RowId;

			note.CompanyName = listing.CardName;
			note.CityGuid = listing.CityGuid;
			note.CityName = listing.CityName;
			note.StateGuid = listing.StateGuid;
			note.StateName = listing.StateName;
			note.CountryGuid = listing.CountryGuid;
			note.CountryName = listing.CountryName;
		}
		/// <summary>
		/// Rebuilds a card from the note's copy of its fields. Address lines are not set, and Fax
		/// is taken from ContactFax.
		/// </summary>
		public static C CreateCard<C>(this INote note) where C : ICard, new()
		{
			C card = new C();
			card.RowId = note.CardGuid;

			card.CardName = note.CompanyName;
			card.CityGuid = note.CityGuid;
			card.CityName = note.CityName;
			card.StateGuid = note.StateGuid;
			card.StateName = note.StateName;
			card.CountryGuid = note.CountryGuid;
			card.CountryName = note.CountryName;

			card.Phone = note.Phone;
			card.Fax = note.ContactFax;
			card.Email = note.Email;
			card.ContactName = note.ContactName;

			return card;
		}
	}
}
