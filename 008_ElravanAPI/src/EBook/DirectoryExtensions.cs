/*
 * Extension methods that turn a directory listing or card into display strings, flag checks, a
 * sort key and map coordinates. The address and name builders join parts with AppendToken
 * separators, and the option checks each test one bit of Options. GetSortNameAsync builds a
 * composite key in the Cache's shared Builder. When the group, business type, city or country it
 * needs isn't on the listing, it loads it through the Cache, and it writes the loaded group and
 * city back onto the listing. SetCoordinates geocodes an address built from the serving city, the
 * city or the street fields, and it writes latitude and longitude only on a successful hit.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.MapQuest;
using Elravan.API.Data;

namespace Elravan.API.EBook
{
	public static class DirectoryExtensions
	{
		public static string AddressFull(this IDirectory directory)
		{
			var cityStateZip = new StringBuilder();
			cityStateZip.Append(directory.CityNameStateAbbr);
			// The postal code is joined to the city and state text with a two-space separator, and
			// that combined text becomes the last address line.
			cityStateZip.AppendToken(directory.PostalCode, "  ");

			var builder = new StringBuilder();
			builder.AppendToken(directory.Address1, Environment.NewLine);
			builder.AppendToken(directory.Address2, Environment.NewLine);
			builder.AppendToken(cityStateZip.ToString(), Environment.NewLine);

			return builder.ToString();
		}

		/// <summary>
		/// Returns null for a blank phone. Otherwise it strips dashes, parentheses and spaces, and
		/// prefixes areaCode only when exactly 7 characters remain. For example, "555 1234" becomes
		/// "5551234", which has length 7, so with areaCode "312" it becomes "3125551234" before
		/// FormatPhoneNumber formats it with dashes.
		/// </summary>
		public static string PhoneWithAreaCode(this IDirectory directory, string phone, string areaCode)
		{
			if (string.IsNullOrWhiteSpace(phone))
				return null;

			var phoneBuilder = new StringBuilder();
			phoneBuilder.Append(phone);
			phoneBuilder.Replace("-", "");
			phoneBuilder.Replace("(", "");
			phoneBuilder.Replace(")", "");
			phoneBuilder.Replace(" ", "");

			if (phoneBuilder.Length == 7)
				phoneBuilder.Insert(0, areaCode);

			return phoneBuilder.ToString().FormatPhoneNumber('-');
		}

		public static string StateAbbrCityName(this ICard directory)
		{
			var builder = new StringBuilder();

			if (!string.IsNullOrWhiteSpace(directory.StateAbbr))
				builder.Append(directory.StateAbbr);

			builder.AppendToken(directory.CityName, ", ");

			return builder.ToString();
		}

		public static string CityNameStateAbbr(this ICard directory)
		{
			var builder = new StringBuilder();

			if (!string.IsNullOrWhiteSpace(directory.CityName))
				builder.Append(directory.CityName);

			// A blank abbreviation falls back to the full state name, so "Springfield, Illinois"
			// is produced when StateAbbr is empty.
			var state = string.IsNullOrWhiteSpace(directory.StateAbbr) ? directory.StateName : directory.StateAbbr;
			builder.AppendToken(state, ", ");

			return builder.ToString();
		}

		public static string CompanyNameAddress(this IDirectory directory)
		{
			var builder = new StringBuilder();

			builder.AppendToken(directory.CardName, '\n');
			builder.AppendToken(directory.Address1, '\n');
			builder.AppendToken(directory.Address2, '\n');
			builder.AppendToken(directory.CityName, '\n');
			// The state is appended to the city's line with a comma and not as a new token. An
			// empty but non-null StateAbbr still appends ", ".
			if (directory.StateAbbr != null)
				builder.Append(", " + directory.StateAbbr);
			if (!string.IsNullOrWhiteSpace(directory.PostalCode))
				builder.AppendFormat("  " + directory.PostalCode);
			builder.AppendToken(directory.CountryName, '\n');

			return builder.ToString();
		}

		public static bool HasAd(this IDirectory directory)
		{
			// An ad needs both a width other than Zero and a positive height.
			if (directory.AdWidth != AdWidths.Zero && directory.AdHeight > 0)
				return true;

			return false;
		}

		public static bool IsBold(this IDirectory directory)
		{
			return (directory.Options & DirectoryOptions.Bold) == DirectoryOptions.Bold;
		}

		public static bool IsBlack(this IDirectory directory)
		{
			return (directory.Options & DirectoryOptions.Black) == DirectoryOptions.Black;
		}

		public static bool IsTransparent(this IDirectory directory)
		{
			return (directory.Options & DirectoryOptions.Transparent) == DirectoryOptions.Transparent;
		}

		public static bool IsSuppressed(this IDirectory directory)
		{
			return (directory.Options & DirectoryOptions.Suppressed) == DirectoryOptions.Suppressed;
		}

		public static bool IsFiller(this IDirectory directory)
		{
			return (directory.Options & DirectoryOptions.Filler) == DirectoryOptions.Filler;
		}

		/// <summary>
		/// A transparent listing is hidden only when it has no ad. Every non-transparent listing
		/// counts as visible.
		/// </summary>
		public static bool IsVisibleInBook(this IDirectory directory)
		{
			if (directory.IsTransparent() && !directory.HasAd())
				return false;

			return true;
		}

		/// <summary>
		/// Generates the sort name for the listing.
		/// </summary>
		/// <param name="cache">Cache</param>
		public static async Task<string> GetSortNameAsync(this IDirectory directory, Cache cache)
		{
			// The shared Builder still holds text from earlier calls, so it must be cleared before
			// any key is built in it.
			cache.Builder.Clear();

			//
			//	If it belongs to a state association, return its name.
			//

			if (directory.Group == null)
				directory.Group = await cache.Groups.GetAsync(directory.GroupGuid).ConfigureAwait(false);

			// grp is null when no group could be loaded, or when Group is not an IDirectoryGroup.
			// Either way the group switch is skipped.
			var grp = directory.Group as IDirectoryGroup;
			if (grp != null)
			{
				// Consulates, state associations, charitable organizations and the buyers guide
				// return their keys here. Any other group code falls through to the general key
				// built below.
				switch (grp.GroupCode)
				{
					case DirectoryGroupCodes.Consulates:
						cache.Builder.Append(directory.SpecialRequirements ?? directory.CountryName);
						cache.Builder.Append(directory.StateAbbrCityName);
						return cache.Builder.ToString();

					case DirectoryGroupCodes.StateAssociations:
					case DirectoryGroupCodes.CharitableOrganizations:
						return directory.CardName;

					case DirectoryGroupCodes.BuyersGuide:
						// The key starts with the business type name padded to 100 characters, so
						// all listings of one type sort together before their card names. With
						// IsOrderStateCity set, an 'A' for the default country or a 'Z' otherwise
						// is added next. Then comes the state-city text padded to 200, so
						// home-country listings come first within the type.
						var bt = await cache.BusinessTypes.GetAsync(directory.BusinessTypeGuid.Value).ConfigureAwait(false);
						if (bt.IsOrderStateCity)
						{
							var ct = await cache.Countries.GetAsync(directory.CountryGuid).ConfigureAwait(false);
							return bt.Name.PadRight(100) + (ct != null && ct.IsDefault ? 'A' : 'Z') + directory.StateAbbrCityName.PadRight(200) + directory.CardName;
						}
						return bt.Name.PadRight(100) + directory.CardName;
				}
			}

			// The city is fetched only when it is missing and has a Guid, and the result is stored
			// on the listing for later use.
			if (directory.City == null && directory.CityGuid != null)
			{
				directory.City = await cache.Cities.GetAsync(directory.CityGuid).ConfigureAwait(false);
			}

			if (directory.City != null)
			{
				// The city's own country is used unless the listing's CountryGuid differs from it,
				// in which case the country is loaded by CountryGuid. The key then starts with 'A'
				// for the default country and 'Z' for any other or unknown one, so default-country
				// listings sort first. Listings with no city get no prefix letter.
				var country = directory.City.Country;

				if (directory.CountryGuid != country?.RowId)
					country = await cache.Countries.GetAsync(directory.CountryGuid).ConfigureAwait(false);

				if (country == null)
					cache.Builder.Append('Z');
				else
					cache.Builder.Append(country.IsDefault ? 'A' : 'Z');
			}

			cache.Builder.Append(directory.CountryName);
			// Listings with no group get the country followed by the state-city text. Grouped
			// listings use the per-group layouts below.
			if (directory.Group == null)
				cache.Builder.Append(directory.StateAbbrCityName);
			else
			{
				switch (grp?.GroupCode)
				{
					// Fixed widths (50 for the state, 100 for the city) keep each field at the
					// same offset. A short state such as "Ohio" is padded to 50 characters, so the
					// city text is never compared against another listing's state text.
					case DirectoryGroupCodes.Cemeteries:
						cache.Builder.Append((directory.StateName ?? directory.CountryName).PadRight(50));
						cache.Builder.Append((directory.CityName ?? "").PadRight(100));
						break;

					case DirectoryGroupCodes.InsuranceCommissions:
					case DirectoryGroupCodes.DeathCertificates:
						cache.Builder.Append(directory.StateName ?? directory.CountryName);
						break;

					case DirectoryGroupCodes.Newspapers:
						cache.Builder.Append((directory.StateName ?? directory.CountryName).PadRight(50));

						if (directory.Numbering != null)
						{
							// Formats the number as four digits, so 7 becomes "0007" and string
							// order matches numeric order up to 9999.
							cache.Builder.Append(directory.Numbering.Number.ToString("0000"));
							cache.Builder.Append(directory.Numbering.Name.PadRight(50));
						}

						cache.Builder.Append(directory.SpecialRequirements);
						break;

					case DirectoryGroupCodes.VeteransAffairs:
						// Inserts the business type name ahead of everything already in the
						// buffer, including the country prefix letter, so Veterans Affairs
						// listings group by business type first.
						cache.Builder.Insert(0, directory.BusinessTypeName.PadRight(50));
						cache.Builder.Append(directory.StateAbbrCityName);
						cache.Builder.Append(directory.Address1);
						break;

					case DirectoryGroupCodes.Consulates:
					// Pads the state to 50 characters and the city to 100. This is also the path
					// when Group is set but grp is null, since grp?.GroupCode is then null.
					default:
						cache.Builder.Append((directory.StateName ?? "").PadRight(50));
						cache.Builder.Append((directory.CityName ?? "").PadRight(100));
						break;
				}
			}


			// The card name comes last, so listings whose location parts are equal are ordered by
			// name.
			cache.Builder.Append(directory.CardName);
			return cache.Builder.ToString();
		}

		/// <summary>
		/// A null group falls through to CardName. For Cemeteries, the first space-separated word
		/// of SpecialRequirements loses its first character and is prefixed to the card name, so
		/// "#12 North" gives "12" + CardName.
		/// </summary>
		public static string GetBookName(this IDirectory directory, IDirectoryGroup group)
		{
			switch (group?.GroupCode)
			{
				case DirectoryGroupCodes.Consulates:
					return directory.StateAbbrCityName;

				case DirectoryGroupCodes.Cemeteries:
					if (directory.SpecialRequirements != null && !string.IsNullOrWhiteSpace(directory.SpecialRequirements))
						return directory.SpecialRequirements.Split(' ')[0].Substring(1) + directory.CardName;
					break;

				case DirectoryGroupCodes.VeteransAffairs:
					return directory.Address1;
			}

			return directory.CardName;
		}

		/// <summary>
		/// Updates the coordinates.
		/// </summary>
		public static async Task SetCoordinates(
			this IDirectory directory,
			IDatabaseEBook ebook,
			MapQuestClient client)
		{
			// Returns without changes when there is no client, or when the listing's country isn't
			// the default country.
			if (client == null)
				return;

			if (!Consts.DefaultCountryGuid.Equals(directory.CountryGuid))
				return;

			var addr = new StringBuilder();

			//
			//	Construct an address using the serving city if it's present; otherwise,
			//	use the actual address.
			//

			var guid = directory.ServingCityGuid ?? directory.CityGuid ?? Guid.Empty;

			if (guid != Guid.Empty)
			{
				if (ebook != null)
				{
					var city = await ebook.GetCityAsync(guid, null).ConfigureAwait(false);

					if (city != null)
					{
						addr.Append(city.Name);

						var state = await ebook.GetStateAsync(city.StateGuid).ConfigureAwait(false);

						// The state name is appended only when the state lookup returned one.
						addr.AppendToken(state?.StateName, ' ');
					}
				}
			}
			else
			{
				addr.AppendToken(directory.Address1, ' ');
				addr.AppendToken(directory.Address2, ' ');
				addr.AppendToken(directory.CityName, ' ');
				addr.AppendToken(directory.StateName, ' ');
			}

			//
			//	Geocode the address, and update the coordinates if there
			//	was a hit.
			//

			if (addr.Length > 0)
			{
				var response = await client.GeoCodeAddressAsync(addr.ToString());

				// Only the first location of the first result is used. On a non-success status or
				// empty results, the coordinates are left unchanged.
				if (response.Info.StatusCode == MapQuestStatusCodes.Success && response.Results.Count > 0 && response.Results[0].Locations.Count > 0)
				{
					directory.Latitude = response.Results[0].Locations[0].Location.Latitude;
					directory.Longitude = response.Results[0].Locations[0].Location.Longitude;
				}
			}
		}
	}
}
