/*
 * Builds display text for an e-book listing, a user card or a listing wrapper, which carries a
 * listing plus its document, chosen by an exact, case-sensitive parameter. A card is formatted
 * synchronously. The listing paths for Main, Name, Address and City call async helpers, scheduled
 * on the main thread, that may first read groups, business types or cities from the document
 * cache. Contact works from the listing alone. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

using DorvaLix.Core;

using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Mobile.ViewModel.Private.BookHelpers;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.Converters.EBook
{
	public class ListingToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IDirectory listing = null;
			IUserCard card = null;
			Elravan.Document.Document doc = null;
			if (value is IDirectory)
			{
				listing = (IDirectory)value;
			}
			else if (value is IUserCard)
			{
				card = (IUserCard)value;
			}
			else if (value is ListingWrapper)
            {
				listing = ((ListingWrapper)value).Listing;
				doc = ((ListingWrapper)value).Document;
			}
			// A missing or non-string parameter becomes empty, which falls to the default case and
			// returns an empty string.
			string option = (parameter as String ?? string.Empty);
			switch (option)
			{
				case "Main":
					if (card != null)
					{
						return ConvertMain(card,false,false);
					}
					else
					{
						string x = string.Empty;
						MainThread.BeginInvokeOnMainThread(async () =>
						{
							x = await ConvertMain(listing, doc).ConfigureAwait(true);
						});
						return x;
					}
				case "Name":
					if (card != null)
					{
						return ConvertMain(card, true);
					}
					else
					{
						string x = string.Empty;
						MainThread.BeginInvokeOnMainThread(async () =>
						{
							x = await ConvertMain(listing, doc, true).ConfigureAwait(true);
						});
						return x;
					}
				case "Address":
					if (card != null)
					{
						return ConvertMain(card, false,true);
					}
					else
					{
						string x = string.Empty;
						MainThread.BeginInvokeOnMainThread(async () =>
						{
							x = await ConvertMain(listing, doc, false, true).ConfigureAwait(true);
						});
						return x;
					}
				case "Contact":
					// A card input leaves listing null, so ConvertContact returns null for it.
					return ConvertContact(listing);
				case "City":
					string city = string.Empty;
					MainThread.BeginInvokeOnMainThread(async () =>
					{
						city = await ConvertCity(listing, doc).ConfigureAwait(true);
					});
					return city;
				default:
					return string.Empty;
			}
		}
		/// <summary>
		/// The first line is either "state-abbr city  postal" or BookName, with " (Blk)" added when
		/// IsBlack. It is returned alone when nameOnly is set; otherwise the address, website,
		/// mailing address and notes follow it.
		/// </summary>
		private async Task<string> ConvertMain(IDirectory directory, Elravan.Document.Document doc, bool nameOnly = false, bool addressOnly = false)
		{
			if (directory == null)
			{
				return null;
			}
			bool stateCityAsCoName = false;
			IDirectoryGroup group = null;
			if (doc != null)
			{
				// Without a document, group stays null; Address1 is then still included, because
				// null is not UserDefined.
				group = await doc.Cache.Groups.GetAsync(directory.GroupGuid).ConfigureAwait(false);
				if(group!=null && group.GroupCode== DirectoryGroupCodes.Government)
				{
					IBusinessType bt = await doc.Cache.BusinessTypes.GetAsync(directory.BusinessTypeGuid).ConfigureAwait(false);
					// State-city naming applies only to Government-group listings whose business
					// type sets IsOrderStateCity; a missing business type counts as false.
					stateCityAsCoName = bt?.IsOrderStateCity ?? false;
				}
			}
			StringBuilder txt = new StringBuilder();
			if (stateCityAsCoName)
			{
				txt.Append(directory.StateAbbrCityName + "  " + directory.PostalCode);
			}
			else
			{
				txt.Append(directory.BookName);
			}
			if (directory.IsBlack())
			{
				txt.Append(" (Blk)");
			}
			if (nameOnly)
			{
				return txt.ToString();
			}

			string postalCode = directory.PostalCode;
			// A blank listing postal code falls back to the postal code of the listing's city.
			if (string.IsNullOrWhiteSpace(postalCode))
			{
				postalCode = directory.City?.PostalCode;
			}

			StringBuilder addr = new StringBuilder();
			if (!addressOnly)
			{
				addr.AppendToken(txt.ToString());
			}
			if (group?.GroupCode != DirectoryGroupCodes.UserDefined)
			{
				addr.AppendToken(directory.Address1);
			}
			addr.AppendToken(directory.Address2);
			addr.AppendToken(directory.CityNameStateAbbr() + "  " + postalCode);

			if (!addressOnly)
			{
				addr.AppendToken(directory.Website);
				// With no document, ShowExtraInformation counts as true, so a non-blank mailing
				// address is shown.
				if ((doc?.Options.ShowExtraInformation??true) && !string.IsNullOrWhiteSpace(directory.MailingAddress))
				{
					addr.AppendToken(directory.MailingAddress);
				}
				addr.AppendToken(directory.Notes);
			}
			return addr.ToString();
		}
		/// <summary>
		/// Unlike the listing version, the card version appends Website even when addressOnly is
		/// set.
		/// </summary>
		private string ConvertMain(IUserCard card, bool nameOnly = false, bool addressOnly = false)
        {
			if (card == null)
			{
				return null;
			}
			if (nameOnly)
			{
				return card.CardName;
			}
			string postalCode = card.PostalCode;
			if (string.IsNullOrWhiteSpace(postalCode))
			{
				postalCode = card.City?.PostalCode;
			}

			StringBuilder addr = new StringBuilder();
			if (!addressOnly)
			{
				addr.AppendToken(card.CardName);
			}
			addr.AppendToken(card.Address1);
			addr.AppendToken(card.Address2);
			addr.AppendToken(card.CityNameStateAbbr() + "  " + postalCode);
			addr.AppendToken(card.Website);
			return addr.ToString();
		}
		private String ConvertContact(IDirectory directory)
		{
			if (directory == null)
			{
				return null;
			}
			StringBuilder contact = new StringBuilder();
			if (!String.IsNullOrWhiteSpace(directory.Phone))
			{
				contact.AppendToken(directory.Phone);
			}
			if (!String.IsNullOrWhiteSpace(directory.Fax))
			{
				// Fax and alternate numbers go through PhoneWithAreaCode with the city's area
				// code; the main phone is appended as stored.
				contact.AppendToken("FAX " + directory.PhoneWithAreaCode(directory.Fax, directory.City?.AreaCode));
			}
			if (!String.IsNullOrWhiteSpace(directory.AltPhone))
			{
				contact.AppendToken("ALT " + directory.PhoneWithAreaCode(directory.AltPhone, directory.City?.AreaCode));
			}

			string email = directory.Email;
			bool hasMultipleEmails = false;
			string[] emails = null;
			if (!string.IsNullOrWhiteSpace(directory.AdEmails))
			{
				// AdEmails holds extra addresses separated by '~'.
				emails = directory.AdEmails.Split('~');
			}
			// With Email blank and AdEmails "a~b", "a" is shown and the hint is added. With Email
			// "x" and AdEmails "a", "x" is shown and the hint is added. A null array makes both
			// comparisons false.
			if (string.IsNullOrWhiteSpace(email))
			{
				if (emails?.Length >0)
				{
					email = emails[0];
				}
				hasMultipleEmails = (emails?.Length>1);
			}
			else
			{
				hasMultipleEmails = (emails?.Length>0);
			}
			contact.AppendToken(email);
			if (hasMultipleEmails)
			{
				contact.AppendToken("(tap for addt'l emails)");
			}
			return contact.ToString();
		}
		/// <summary>
		/// Uses the listing's own City and, only when that is null and a document exists, looks the
		/// city up by CityGuid in the cache; it returns an empty string if none is found.
		/// </summary>
		private async Task<string> ConvertCity(IDirectory directory, Elravan.Document.Document doc)
		{
			if (directory == null)
			{
				return null;
			}
			ICity city = directory.City;
			if (city == null && doc != null)
			{
				city = await doc.Cache.Cities.GetAsync(directory.CityGuid).ConfigureAwait(false);
			}
			if(city == null)
            {
				return string.Empty;
            }
			StringBuilder numbers = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(city.NewspaperNumbers))
			{
				// The newspaper and airport entries are joined with a two-space separator before
				// they are appended as one token.
				numbers.AppendToken("Newspaper: " + city.NewspaperNumbers, "  ");
			}
			if (!string.IsNullOrWhiteSpace(city.AirportNumbers))
			{
				numbers.AppendToken("Airport: " + city.AirportNumbers, "  ");
			}

			StringBuilder info = new StringBuilder();
			info.Append(city.Name + " INFO:");
			info.AppendToken(city.County + " County");
			info.AppendToken(numbers.ToString());

			// A null or zero population is left out; 12345 shows as "Pop: 12,345" under en-US.
			if (city.Population.GetValueOrDefault() > 0)
			{
				info.AppendToken("Pop: " + String.Format("{0:N0}", city.Population.GetValueOrDefault()));
			}
			return info.ToString();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
