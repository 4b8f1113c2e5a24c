/*
 * Mobile city element that resolves its city and owning state through the document cache and
 * builds the list of actions offered for a city. TheCity and StateOwner both branch on the
 * three-valued _isDataItemCity: null hands the work to the base class, and otherwise a cache entry
 * keyed by data item id is returned when present. GetActionsAsync instead reads the city from the
 * database's EBook and adds map, airport and newspaper actions only when the matching data exists.
 */
using System.Text;
using System.Threading.Tasks;

using Xamarin.Essentials;

using DorvaLix.Core;
using Elravan.API.Data;
using Elravan.Document.Interaction;

namespace Elravan.Mobile.Document
{
    public class City : Elravan.Document.City
    {
        public City(Elravan.Document.Document document, IDataObject dataItem, Elravan.Document.Group group = null, Elravan.Document.State owningState = null)
            : base(document, dataItem, group, owningState, true)
        {
        }

        #region Properties

        public override ICity TheCity
        {
            get
            {
                // Null defers to the base class and true looks the city up by DataItemId; false,
                // like a missing id, yields null.
                if (_isDataItemCity == null)
                {
                    return base.TheCity;
                }
                else if (_isDataItemCity == true)
                {
                    if (DataItemId.HasValue)
                    {
                        if (Document.Cache.Cities.ContainsKey(DataItemId.Value))
                        {
                            return Document.Cache.Cities[DataItemId.Value];
                        }
                        else
                        {
                            ICity city = null;
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                city = await Document.Cache.Cities.GetAsync(DataItemId);
                            });

                            return city;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public override Elravan.API.Data.IState StateOwner
        {
            get
            {
                // Unlike TheCity, any non-null _isDataItemCity takes the cache path here, keyed by
                // the owning state's id rather than this element's own id.
                if (_isDataItemCity == null)
                {
                    return base.StateOwner;
                }
                else if (_owningState?.DataItemId != null)
                {
                    if (Document.Cache.States.ContainsKey(_owningState.DataItemId.Value))
                    {
                        return Document.Cache.States[_owningState.DataItemId.Value];
                    }
                    else
                    {
                        IState state = null;
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            state = await Document.Cache.States.GetAsync(_owningState.DataItemId);
                        });

                        return state;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Interaction Methods

        public override async Task<ActionItemList> GetActionsAsync(Elravan.Document.Document document)
        {
            // Only a city-backed element with an id gets actions, and every other case reaches the
            // final return of null rather than an empty list.
            if (_isDataItemCity == true && DataItemId.HasValue)
            {
                // If this lookup returns null, each null-conditional below yields nothing, so the
                // result is a list with a null title and no actions.
                ICity city = await Elravan.Couchbase.Database.Current.EBook.GetCityAsync(DataItemId.Value).ConfigureAwait(false);

                ActionItemList actions = new ActionItemList()
                {
                    ElementTitle = city?.Name,
                };

                // The text built here is the location that the Map action receives.
                StringBuilder location = new StringBuilder();
                location.Append(city?.Name ?? string.Empty);
                location.AppendToken(city?.State?.StateName, ", ");
                location.AppendToken(city?.Country?.CountryName, ", ");

                // The map action is offered only when at least part of the location is known.
                if (location.Length > 0)
                {
                    actions.AddAction(ActionTypes.Map, ActionPriorities.Primary, location.ToString());
                }

                if (!string.IsNullOrWhiteSpace(city?.AirportNumbers))
                {
                    // The last argument picks the plural suffix: "12,40" has a comma after index 0
                    // and gives "s", while "12" gives "", and so does a string that starts with a
                    // comma.
                    actions.AddAction(ActionTypes.Airports, ActionPriorities.Primary, city, city.AirportNumbers.IndexOf(',') > 0 ? "s" : "");
                }

                // Newspapers use the same plural rule as airports.
                if (!string.IsNullOrWhiteSpace(city?.NewspaperNumbers))
                {
                    actions.AddAction(ActionTypes.Newspapers, ActionPriorities.Primary, city, city.NewspaperNumbers.IndexOf(',') > 0 ? "s" : "");
                }

                return actions;
            }

            return null;
        }

        #endregion



    }
}
