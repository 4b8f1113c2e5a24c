/*
 * Shows an invoices page whose bindings resolve against an InvoicesModel created in the
 * constructor. Each time the page appears it enables the back button and awaits the model's
 * activation. When the model raises DatabaseIsOpen, the handler displays invoice-area messages and
 * detaches itself. For admins, it also adds a Settings toolbar button.
 */
using Xamarin.Forms;
using Elravan.Mobile.ViewModel.Private.Accounting;
using Elravan.Mobile.View.Private.Controls;
using Xamarin.Forms.Xaml;
using DorvaLix.CMS.API;

namespace Elravan.Mobile.View.Private.Accounting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Invoices : CustomContentPage
    {
        readonly InvoicesModel _model;

        public InvoiceActionsModel Actions { get; } = new InvoiceActionsModel();

        public Invoices()
        {
            InitializeComponent();

            _model = new InvoicesModel();
            _model.DatabaseIsOpen += _model_DatabaseIsOpen;
            this.BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetBackButton(true);
            await _model.Activated();
        }

        void _model_DatabaseIsOpen(object sender, System.EventArgs e)
        {
            Messages.DisplayMessages(API.Data.Communication.MessageAreas.Invoices);
            // Detaching makes the handler run once, so a later DatabaseIsOpen event cannot add a
            // second Settings button.
            _model.DatabaseIsOpen -= _model_DatabaseIsOpen;
            if (_model.IsAdmin)
            {
                ToolbarItem btnSettings = new ToolbarItem
                {
                    Text = "Settings",
                    IconImageSource = new FontImageSource()
                    {
                        Glyph = "\uf013",
                        FontFamily = "FontAwesome Solid"
                    }
                };
                // The path is resolved on the toolbar item's binding context, so SettingsCommand
                // must exist on whatever object that context is.
                btnSettings.SetBinding(MenuItem.CommandProperty, "SettingsCommand");
                ToolbarItems.Add(btnSettings);
            }
        }
    }
}
