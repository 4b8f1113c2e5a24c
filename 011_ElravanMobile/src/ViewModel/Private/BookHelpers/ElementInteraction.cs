/*
 * Shows action sheets for book elements, directory listings and cities, and carries out the action
 * the user picks. Each DisplayActions overload fetches that object's action list and returns null
 * when there is none. It then shows the action names and maps the tapped name back to its
 * ActionItem. The item goes to DoAction, and the chosen item is returned, or null when nothing
 * matched. DoAction logs the tap under the given parent entry, then dispatches on ActionType. It
 * may open the launcher, phone dialer, email composer or a map, or push a page onto FrameModel's
 * navigation.
 */
using Elravan.API.Data;
using Elravan.API.Data.Tracking;
using Elravan.API.Data.User;
using Elravan.Document;
using Elravan.Document.Interaction;
using Elravan.Mobile.View.Account;
using Elravan.Mobile.View.Private;
using Elravan.Mobile.View.Private.Accounting;
using Elravan.Mobile.View.Private.BookHelpers;
using Elravan.Mobile.View.Private.Editors;
using Elravan.Mobile.View.Private.OfficeStaff;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Database = Elravan.Couchbase.Database;

namespace Elravan.Mobile.ViewModel.Private.BookHelpers
{
    public static class ElementInteraction
    {
        public static async Task<ActionItem> DisplayActions(IDataElement element, Guid logEntryId, Elravan.Document.Document document)
        {
            if (element == null)
                return null;
            var actions = await element.GetActionsAsync(document);
            if (actions == null || actions.Count == 0)
                return null;

            // DisplayActionSheet returns the text of the tapped button. Cancelling returns "Close"
            // and dismissing returns null, so neither matches an action unless one is named
            // "Close". With duplicate names, FirstOrDefault picks the first.
            var name = await App.CurrentPage.DisplayActionSheet(actions.ElementTitle, "Close", null, actions.Select(i => i.ActionName).ToArray());
            var item = actions.FirstOrDefault(a => a.ActionName.Equals(name));
            if (item != null)
            {
                // For an Advertisement, the Notes wrapper uses its parent listing. For any other
                // non-listing element, listing stays null and the wrapper is built with a null
                // data item.
                Listing listing = null;
                if (element is Listing list)
                {
                    listing = list;
                }
                else if (element is Advertisement ad)
                {
                    listing = ad.Parent;
                }
                await DoAction(item, logEntryId, new ListingWrapper(listing?.DataItem, false, document));
            }
            return item;
        }
        /// <summary>
        /// Unlike the element overload, this one passes the caller's wrapper through unchanged. It
        /// may be null, and only the Notes action reads it.
        /// </summary>
        public static async Task<ActionItem> DisplayActions(IDirectory listing, Guid logEntryId, ListingWrapper wrapper = null)
        {
            if (listing == null)
                return null;
            var actions = await listing.GetActionsAsync(listing.City, Database.Current.User, Database.Current.Core);
            if (actions == null || actions.Count == 0)
                return null;
            var name = await App.CurrentPage.DisplayActionSheet(actions.ElementTitle, "Close", null, actions.Select(i => i.ActionName).ToArray());
            var item = actions.FirstOrDefault(a => a.ActionName.Equals(name));
            if (item != null)
            {
                await DoAction(item, logEntryId, wrapper);
            }
            return item;
        }
        /// <summary>
        /// The city overload passes no wrapper, so a Notes action chosen here opens with a null
        /// wrapper.
        /// </summary>
        public static async Task<ActionItem> DisplayActions(ICity city, Guid? logEntryId)
        {
            if (city == null)
                return null;
            var actions = await city.GetActionsAsync(Database.Current.User, Database.Current.Core);
            if (actions == null || actions.Count == 0)
                return null;
            var name = await App.CurrentPage.DisplayActionSheet(actions.ElementTitle, "Close", null, actions.Select(i => i.ActionName).ToArray());
            var item = actions.FirstOrDefault(a => a.ActionName.Equals(name));
            if (item != null)
            {
                await DoAction(item, logEntryId);
            }
            return item;
        }
        public static async Task DoAction(ActionItem item, Guid? parentLogEntryId = null, ListingWrapper wrapper = null)
        {
            Guid? dataItemId = null;
            // Only Guid data becomes the data item id. That id goes to the log and to the
            // favorite, card, e-book and invoice actions. String data such as URLs or phone
            // numbers leaves it null.
            if (item.Data is Guid guid)
                dataItemId = guid;
            Database.Current.Log.LogSuccess(LogAreas.Search, item.ActionName, LogSubAreas.Search_ItemTapped, parentLogEntryId, dataItemId);
            switch (item.ActionType)
            {
                case ActionTypes.Website:
                    try
                    {
                        var url = item.Data as string ?? string.Empty;
                        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                            url = "http://" + url;
                        var u = new Uri(url);
                        // When no app can open the URI, nothing happens and no message is shown.
                        if (await Launcher.CanOpenAsync(u))
                        {
                            await Launcher.OpenAsync(u);
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.CurrentPage.DisplayAlert("Web Browser",
                            $"The link you requested ({item.Data}) could not be opened.{Environment.NewLine}{ex.Message}", "Close");
                    }
                    break;
                case ActionTypes.Fax:
                case ActionTypes.Phone:
                    // Fax and phone both open the dialer. The cast requires the data to be a
                    // string.
                    PhoneDialer.Open((string)item.Data);
                    break;
                case ActionTypes.Email:
                    // The email composer opens with an empty subject and body, addressed to the
                    // data string.
                    await Email.ComposeAsync("", "", (string)item.Data);
                    break;
                case ActionTypes.Map:
                    await DisplayOnMap(item.Data as string);
                    break;
                case ActionTypes.Airports:
                    // The airports popup and the newspapers page both take their city from the
                    // action data. The `as` cast gives them null when the data is not an ICity.
                    var airports = new Airports(item.Data as ICity);
                    airports.ShowAsPopup();
                    break;
                case ActionTypes.Newspapers:
                    await FrameModel.Current.Navigation
                        .PushAsync(new NewspapersForState(item.Data as ICity));
                    break;
                case ActionTypes.Notes:
                    var page = new NotesContacts(wrapper);
                    await FrameModel.Current.Navigation.PushAsync(page);
                    break;
                case ActionTypes.AddFavorite:
                    // With no Guid data, Guid.Empty is passed. The boolean result picks between
                    // the confirmation alert and the failure alert.
                    if (await Database.Current.Core.AddFavorite(dataItemId ?? Guid.Empty, false))
                    {
                        await App.CurrentPage.DisplayAlert("Confirmation", "Your favorite was added.", "OK");
                    }
                    else
                    {
                        await App.CurrentPage.DisplayAlert("Message", "Your favorite was NOT added.", "Close");
                    }
                    break;
                case ActionTypes.CardDetails:
                    await FrameModel.Current.Navigation
                        .PushModalAsync(new CardEditor(dataItemId, false));
                    break;
                case ActionTypes.SupplyEBook:
                    // Office staff provision the listing's account through their own pages; agents
                    // manage the listing's firm.
                    if (Database.Current.UserType.IsOffice())
                    {
                        // Office users get a second sheet. Cancelling or dismissing it matches
                        // neither option, so nothing is pushed.
                        var staffPage = await App.CurrentPage.DisplayActionSheet(item.ActionName, "Close", null, "Account Details", "Supply e-Book");
                        if (staffPage == "Account Details")
                            await FrameModel.Current.Navigation.PushAsync(new AccountDetails(dataItemId));
                        else if (staffPage == "Supply e-Book")
                            await FrameModel.Current.Navigation.PushAsync(new SupplyEBook(dataItemId));
                    }
                    else
                        await FrameModel.Current.Navigation.PushAsync(new MyFirm(Database.Current.User as Couchbase.User.User, dataItemId));
                    break;
                case ActionTypes.CreateInvoice:
                    await FrameModel.Current.Navigation.PushModalAsync(new InvoiceEditor(dataItemId));
                    break;
                case ActionTypes.Spending:
                    break;
            }
        }
        /// <summary>
        /// Builds a map URI for the running platform. iOS and macOS use the Apple Maps web URL,
        /// Android a geo URI with the address as query, and UWP a bingmaps URI. Spaces encode
        /// differently: for "1 Main St", Android gets "geo:0,0?q=1+Main+St" from
        /// WebUtility.UrlEncode, while UWP gets "where=1%20Main%20St" from Uri.EscapeDataString.
        /// </summary>
        static async Task DisplayOnMap(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return;

            string url = string.Empty;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.macOS:
                    url = "http://maps.apple.com/?q=" + WebUtility.UrlEncode(address);
                    break;
                case Device.Android:
                    url = "geo:0,0?q=" + WebUtility.UrlEncode(address);
                    break;
                case "UWP":
                    url = "bingmaps:?where=" + Uri.EscapeDataString(address);
                    break;
            }

            // Any other platform leaves url empty and returns without opening anything.
            if (string.IsNullOrWhiteSpace(url))
                return;
            var uri = new Uri(url);
            // The launch is skipped silently when no app can handle the URI.
            if (!await Launcher.CanOpenAsync(uri))
                return;
            await Launcher.OpenAsync(uri);
        }
    }
}
