/*
 * Works out which ICity a template shows from the binding context it gets: a row id Guid, a
 * Telerik list group header keyed by a city, or a ListingWrapper. OnBindingContextChanged sets the
 * two-way City bindable property from that context, loading the city by id from the database when
 * needed.
 */
using Elravan.API.Data;
using Elravan.Couchbase;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using System;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.BookHelpers.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CityTemplate
    {
        /// <summary>
        /// City Property
        /// </summary>
        public static Xamarin.Forms.BindableProperty CityProperty = Xamarin.Forms.BindableProperty.Create(
            nameof(City),
            typeof(ICity),
            typeof(CityTemplate),
            null,
            Xamarin.Forms.BindingMode.TwoWay);

        public CityTemplate() : base()
        {
            InitializeComponent();
        }

        public ICity City
        {
            get { return (ICity)GetValue(CityProperty); }
            set { SetValue(CityProperty, value); }
        }

        /// <summary>
        /// Set while a context change is being handled, so a nested change returns early. The
        /// finally block clears it after early returns and exceptions too.
        /// </summary>
        bool _inBindingContextChanged = false;
        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (_inBindingContextChanged)
                return;

            _inBindingContextChanged = true;

            try
            {
                // Stays null when the context matches no case, and the null id then goes on to
                // GetCityAsync.
                Guid? rowId = null;

                switch (BindingContext)
                {
                    case Guid id:
                        rowId = id;
                        break;

                    case Telerik.XamarinForms.DataControls.ListView.GroupHeaderContext header
                        when header.Key is ICity c:

                        City = c;
                        return;

                    case ListingWrapper wrapper:

                        City = wrapper.City;
                        return;
                }

                // An empty id gets a placeholder city named ADVERTISERS instead of a database
                // lookup.
                if (rowId == Guid.Empty)
                {
                    City = new Elravan.Couchbase.Data.City
                    {
                        RowId = Guid.Empty,
                        Name = "ADVERTISERS",
                    };
                    return;
                }

                // The guard flag stays set until this await finishes, so context changes during
                // the load are ignored.
                City = await Database.Current.EBook.GetCityAsync(rowId);
            }
            finally
            {
                _inBindingContextChanged = false;
            }
        }
    }
}
