/*
 * Dialog page that binds an invoice settings model and, each time it appears, loads the current
 * firm's invoice settings from the database into that model before activating it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Elravan.Couchbase;
using Encoding = System.Text.Encoding;

namespace Elravan.Mobile.View.Private.Accounting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : DialogPage
    {
        private  readonly InvoiceSettingsModel _model;

        public Settings() : base(true)
        {
            InitializeComponent();

            _model = new InvoiceSettingsModel(null);
            BindingContext = _model;
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // With no FirmId set, a newly generated Guid is passed instead.
            var settings = await Database.Current.Core.GetInvoiceSettingsAsync(Database.Current.FirmId.GetValueOrDefault(Guid.NewGuid()));
            // The `as` cast leaves Item null if the result is not this type.
            _model.Item = settings as Elravan.Couchbase.Accounting.InvoiceSettings;

            // Activation runs only after Item has been assigned.
            await _model.Activated(null);
        }
    }
}
