/*
 * Shows one contact row in Xamarin.Forms. When its binding context becomes a contact and
 * ShowCardInformation is true, it loads that contact's card from the current Couchbase database
 * and exposes it through Card. A tap opens or closes the action list held in Actions.
 */
using System;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        /// <summary>
        /// Defaults to false, so no card is loaded unless a binding or caller turns it on.
        /// </summary>
        public static readonly BindableProperty ShowCardInformationProperty =
            BindableProperty.Create("ShowCardInformation", typeof(bool), typeof(ContactView), false);

        public ContactActionsModel Actions { get; } = new ContactActionsModel();

        public ContactView()
        {
            InitializeComponent();
        }

        public bool ShowCardInformation
        {
            get => (bool)GetValue(ShowCardInformationProperty);
            set => SetValue(ShowCardInformationProperty, value);
        }

        public static readonly BindableProperty CardProperty =
            BindableProperty.Create("Card", typeof(ICard), typeof(ContactView), null);

        public ICard Card
        {
            get => (ICard)GetValue(CardProperty);
            // Only this view and subclasses can set Card, so outside code reads the loaded card
            // but cannot replace it.
            protected set => SetValue(CardProperty, value);
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // ShowCardInformation is read only here, so it must already be true when the context
            // changes; setting it later loads nothing.
            if (BindingContext is IContact c && ShowCardInformation)
            {
                var card = await Couchbase.Database.Current.GetCardAsync(c.CardGuid);
                // A listing gets its book name, which the row shows, as the e-book's listings do.
                if (card is IDirectory directory)
                    await directory.InitializeForBookAsync(new Cache(Couchbase.Database.Current.EBook));
                // Card is set only after a directory's book setup finishes, so bindings never see
                // a half-prepared listing.
                Card = card;
            }
        }

        private void AButton_OnTapped(object sender, EventArgs e)
        {
            if (Actions.AreActionsDisplayed)
            {
                Actions.AreActionsDisplayed = false;
            }
            else
            {
                // If the context is not a contact, the tap does nothing and the actions stay
                // hidden.
                if (BindingContext is IContact c)
                {
                    // The actions are rebuilt on each opening, so they follow the current contact
                    // and the user at that moment.
                    Actions.PopulateActions(c, Couchbase.Database.Current.User);
                    Actions.AreActionsDisplayed = true;
                }
            }
        }
    }
}
