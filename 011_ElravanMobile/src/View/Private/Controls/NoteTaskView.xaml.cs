using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elravan.Mobile.ViewModel.Private.Controls;
using Elravan.Document;
using Elravan.API.Data;
using Elravan.Couchbase;

[assembly: Xamarin.Forms.Internals.Preserve(AllMembers = true)]
namespace Elravan.Mobile.View.Private.Controls
{
    /// <summary>
    /// This control consumes a NoteTask Card wrapper with additional functions on the object.
    /// Summary of features
    /// - Layout of the card has the note badge on the left,
    /// note detailed info in center, and the action button on the right
    ///
    /// - The action button's binding context is bound to .Actions, which contains the card-wrapper
    /// class (an ActionsViewModel) holding the actions for the note.
    ///
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteTaskView : ContentView
    {
        /// <summary>
        /// The action button binds to this instance by reference, so it is created once per card
        /// and never replaced.
        /// </summary>
        public NotesTasksActionsModel Actions { get; } = new NotesTasksActionsModel();

        public NoteTaskView()
        {
            InitializeComponent();
        }

        public readonly BindableProperty ShowCardInformationProperty = BindableProperty.Create(nameof(ShowCardInformation), typeof(bool), typeof(NoteDateLabel), true, BindingMode.TwoWay);
        /// <summary>
        /// Shows or hides the company and address line; defaults to true.
        /// </summary>
        public bool ShowCardInformation
        {
            get { return (bool)GetValue(ShowCardInformationProperty); }
            set { SetValue(ShowCardInformationProperty, value); }
        }


        /// <summary>
        /// Both the card's grid and the action button raise this handler, so a tap anywhere on the
        /// card toggles the menu. Actions are rebuilt on every opening so they reflect the current
        /// note and signed-in user. If the binding context is not an INote, the menu stays closed.
        /// </summary>
        private void AButton_OnTapped(object sender, EventArgs e)
        {
            if (Actions.AreActionsDisplayed)
            {
                Actions.AreActionsDisplayed = false;
            }
            else
            {
                var note = this.BindingContext as INote;
                if (note != null)
                {
                    Actions.PopulateActions(note, Database.Current.User);
                    Actions.AreActionsDisplayed = true;
                }
            }
        }
    }
}
