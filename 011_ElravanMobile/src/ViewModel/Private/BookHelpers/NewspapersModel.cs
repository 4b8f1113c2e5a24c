/*
 * Builds the newspaper results for a city's state. PopulateDocument runs on a background task. It
 * builds the title and posts it to the main thread, then loads a listing for each state newspaper
 * result that passes the ShowAll or in-use filter. State newspaper ads not already present are
 * appended. Everything is added to the document under the Newspapers group, renamed to the title.
 * The method returns false without adding anything when the city has no state id.
 */
using Elravan.API.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Database = Elravan.Couchbase.Database;

namespace Elravan.Mobile.ViewModel.Private.BookHelpers
{

    public class NewspapersModel : EBookResultsModel
    {
        private readonly ICity _city;
        public NewspapersModel(ICity city) : base(null, true, false)
        {
            _city = city;
            // This lets the user toggle ShowAll, which decides below whether unused newspapers are
            // included.
            CanToggleAll = true;
        }
        protected override async Task<bool> PopulateDocument()
        {
            return await Task.Run(async () =>
            {
                _doc.Options.NoNumbering = false;
                // Title and BusyMessage are set on the main thread while this work goes on in the
                // background, so the group name below uses the locally built title.
                var title = "Newspapers for " + _city?.Name + (_city?.State == null ? "" : ", " + (_doc.Options.UseLongHeaderTitles ? _city.State.StateName : _city.State.StateAbbr));
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Title = title;
                    BusyMessage = "Getting " + title + "...";
                });
                if (_city?.StateGuid.HasValue == true)
                {
                    var listings = new List<IDirectory>();
                    var avResults = await Database.Current.EBook.GetNewspapersForStateAsync(_city.StateGuid.Value, _city);
                    IDirectory listing;
                    foreach (var avr in avResults)
                    {
                        // Unless ShowAll is on, only results marked in use become listings.
                        if (ShowAll || avr.IsInUse)
                        {
                            listing = await Database.Current.EBook.GetListingAsync(avr.ItemId);
                            // Each listing is stamped with the city's state id and its numbering
                            // result before being added.
                            listing.StateGuid = _city.StateGuid;
                            listing.Numbering = avr;
                            listings.Add(listing);
                        }
                    }
                    var ads = new List<IDirectory>();
                    foreach (var anvr in await Database.Current.EBook.GetNewspaperAdsForStateAsync(_city.StateGuid.Value))
                    {
                        // An ad is added only if no listing already has its RowId. The check scans
                        // the list once per ad.
                        if (listings.FirstOrDefault(l => l.RowId == anvr.RowId) == null)
                            ads.Add(anvr);
                    }
                    if (ads.Count > 0)
                        listings.AddRange(ads);
                    var newspaperGroup = await Database.Current.EBook.GetGroupAsync(DirectoryGroupCodes.Newspapers);
                    // The fetched group's name is overwritten with this run's title before the
                    // group and its listings go into the document.
                    newspaperGroup.GroupName = title;
                    await _doc.AddGroupAsync(newspaperGroup, listings);
                    return true;
                }
                return false;
            });
        }
    }
}
