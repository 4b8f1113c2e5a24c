/*
 * Builds the action lists shown for a directory entry and for a city. For an entry it sets a
 * title, then adds phone, email, website, map, notes and favorite actions from the entry's fields,
 * plus invoice and eBook actions when the user's type, fetched from the database, is agent or
 * higher. For a city it adds a map action and, when numbers are listed, airport and newspaper
 * actions. Repeats collapse because ActionItemList.AddAction returns the existing item for the
 * same type and data.
 */
using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.EBook;
using System.Text;
using System.Threading.Tasks;

namespace Elravan.Document.Interaction
{
    public static class Extensions
    {
		public static async Task<ActionItemList> GetActionsAsync(this IDirectory directory,
														   ICity city,
                                                           IUserBase user,
														   IDatabaseCoreBase database)
		{
			var items = new ActionItemList
			{
				ElementTitle = directory.CardName
			};

			var group = directory.Group as IDirectoryGroup;
			if (group != null)
			{
				// Consulates are titled by country and city instead of the card name.
				items.ElementTitle = 
					group.GroupCode == DirectoryGroupCodes.Consulates
						? directory.ConsulateCountry + " - " + directory.StateAbbrCityName
						: directory.CardName;			
			}

			if (string.IsNullOrWhiteSpace(directory.Phone) == false)
			{
				// The number is combined with the city's area code, or with null when no city is
				// passed.
				items.AddAction(ActionTypes.Phone, ActionPriorities.Primary, directory.PhoneWithAreaCode(directory.Phone, city?.AreaCode));
			}

			if (string.IsNullOrWhiteSpace(directory.Email) == false)
			{
				// Individual addresses are extracted first; the whole field is added again below,
				// which only creates a new item when the raw text differs from every extracted
				// address.
				foreach (var email in TextHelpers.GetEmailsFromString(directory.Email))
				{
					items.AddAction(ActionTypes.Email, ActionPriorities.Secondary, email);
				}
			}

			if (string.IsNullOrWhiteSpace(directory.Website) == false)
			{
				foreach (var website in TextHelpers.GetWebsitesFromString(directory.Website))
				{
					items.AddAction(ActionTypes.Website, ActionPriorities.Secondary, website);
				}
			}

			// Unsuppressed entries map to their full address; suppressed ones map to a location
			// built from the city name, state name and country name instead.
			if (directory.IsSuppressed() == false)
			{
				if (string.IsNullOrWhiteSpace(directory.AddressFull) == false)
				{
					items.AddAction(ActionTypes.Map, ActionPriorities.Primary, directory.AddressFull);
				}
			}
			else if (city != null)
			{
				var addr = new StringBuilder();
				addr.Append(city.Name);
                addr.AppendToken(city.State?.StateName, ", ");
                addr.AppendToken(city.Country?.CountryName, " ");

                items.AddAction(ActionTypes.Map, ActionPriorities.Primary, addr.ToString());
			}

			if (string.IsNullOrWhiteSpace(directory.Email) == false) // regular email address
			{
				items.AddAction(ActionTypes.Email, ActionPriorities.Secondary, directory.Email);
			}

			if (string.IsNullOrWhiteSpace(directory.AdEmails) == false)
			{
				// Ad emails and websites are tilde-separated, and each piece becomes its own
				// action untrimmed.
				foreach (var email in directory.AdEmails.Split('~'))
				{
					items.AddAction(ActionTypes.Email, ActionPriorities.Secondary, email);
				}
			}

			if (string.IsNullOrWhiteSpace(directory.Website) == false) // regular website link
			{
				items.AddAction(ActionTypes.Website, ActionPriorities.Secondary, directory.Website);
			}

			if (string.IsNullOrWhiteSpace(directory.AdWebsites) == false)
			{
				foreach (var website in directory.AdWebsites.Split('~'))
				{
					items.AddAction(ActionTypes.Website, ActionPriorities.Secondary, website);
				}
			}

			// Notes and favorites carry the entry's RowId as their data.
			items.AddAction(ActionTypes.Notes, ActionPriorities.Primary, directory.RowId);
            items.AddAction(ActionTypes.AddFavorite, ActionPriorities.Secondary, directory.RowId);

            // With no user the database is not queried and the agent-only actions are skipped.
            var userType = user == null ? null : await database.GetUserTypeAsync(user.UserTypeId);
            if (userType?.IsAgentOrHigher() == true)
            {
                items.AddAction(ActionTypes.CreateInvoice, ActionPriorities.Secondary, directory.RowId);
                items.AddAction(ActionTypes.SupplyEBook, ActionPriorities.Secondary, directory.RowId);
            }

			await Task.CompletedTask.ConfigureAwait(false);
            return items;

		}

        public static async Task<ActionItemList> GetActionsAsync(this ICity city,
                                                           IUserBase user,
                                                           IDatabaseCoreBase database)
        {
            var items = new ActionItemList
            {
                ElementTitle = city.Name
            };

            // item 1: map
            var info = new StringBuilder();
            info.Append(city.Name);
            info.AppendToken(city.State?.StateName, ", ");
            info.AppendToken(city.Country?.CountryName, ", ");

            // The map action carries the city, state and country to search for.
            items.AddAction(ActionTypes.Map, ActionPriorities.Primary, info.ToString());

            // item 2: airport information
            if (string.IsNullOrWhiteSpace(city.AirportNumbers) == false)
            {
                // "s" is passed as the name template's format argument when the list has a comma
                // past its first character, otherwise an empty string; the city itself is the
                // data.
                items.AddAction(ActionTypes.Airports, ActionPriorities.Primary, city, city.AirportNumbers.IndexOf(',') > 0 ? "s" : "");
            }

            // item 3: newspaper information
            if (string.IsNullOrWhiteSpace(city.NewspaperNumbers) == false)
            {
                items.AddAction(ActionTypes.Newspapers, ActionPriorities.Primary, city, city.NewspaperNumbers.IndexOf(',') > 0 ? "s" : "");
			}

			await Task.CompletedTask.ConfigureAwait(false);
            return items;
        }



    }
}
