/*
 * Shows the airports of a city's state as a collection, by default only those marked in use, with
 * a command that switches between that filtered list and every airport. Activated loads the
 * airports once into a field. UpdateItems rebuilds the visible Items from that field when the data
 * arrives and whenever the filter flips, so toggling never queries the database again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data;
using Elravan.Couchbase;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.BookHelpers
{
    public class AirportsModel : CollectionViewModel<INumberedObject>
    {
        #region Fields

        private readonly ICity _city;
        private string _showAllText = "Expand";
        private bool _showAll;

        /// <summary>
        /// Full result of the last load; Items is always built from this field and is not refetched
        /// on toggle.
        /// </summary>
        private IEnumerable<INumberedObject> _airports;

        /// <summary>
        /// Always executable; each run flips ShowAll and rebuilds Items.
        /// </summary>
        public Xamarin.Forms.Command ShowAllCommand;

        #endregion Fields


        #region Constructors

        public AirportsModel(ICity city) : base(new CommandCreator())
        {
            _city = city;

            ShowAllCommand = new Xamarin.Forms.Command(async () => await ToggleShowAll(), () => true);

            Icon = "\uF0AB";
        }

        #endregion Constructors


        #region Properties

        public string ShowAllText
        {
            get { return _showAllText; }
            set
            {
                SetProperty(ref _showAllText, value);
            }
        }

        public bool ShowAll
        {
            get { return _showAll; }
            set
            {
                // Returning early on an unchanged value keeps Icon and ShowAllText from being
                // reassigned.
                if (value == _showAll)
                {
                    return;
                }
                
                SetProperty(ref _showAll, value);

                // Icon and text follow the flag; the icon set in the constructor matches the
                // collapsed state.
                Icon = _showAll ? "\uF0AA" : "\uF0AB";
                ShowAllText = _showAll ? Elravan.Mobile.Properties.Resources.Collapse : Elravan.Mobile.Properties.Resources.Expand;
            }
        }

        #endregion Properties


        #region Methods

        public async override Task Activated(object sender = null)
        {
            try
            {
                // A null city gives a title with an empty name.
                Title = $"Airports for {_city?.Name}";

                // A city without a state leaves _airports untouched and Items as it was.
                if (_city?.StateGuid != null)
                {
                    var airports = await Database.Current.EBookCB.GetAirportsForStateAsync(_city.StateGuid.Value, _city);
                    _airports = airports;
                    UpdateItems();
                }
            }
            catch (Exception exc)
            {
                // Load failures are reported through SetError instead of being thrown to the
                // caller.
                SetError(exc, false);
            }

            await Task.FromResult(0);
        }

        private void UpdateItems()
        {
            Items = new ObservableCollectionExtended<INumberedObject>();

            if (_airports != null)
            {
                foreach (var city in _airports)
                {
                    // Example: with three airports of which one is in use, ShowAll false yields
                    // one item and ShowAll true yields all three.
                    if (ShowAll || city.IsInUse)
                    {
                        Items.Add(city);
                    }
                }
            }
        }

        private async Task ToggleShowAll()
        {
            // Flipping the flag and rebuilding Items run together on the main thread, where bound
            // UI state is changed.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShowAll = !ShowAll;
                UpdateItems();
            });

            await Task.FromResult(0);
        }

        #endregion Methods
    }
}
