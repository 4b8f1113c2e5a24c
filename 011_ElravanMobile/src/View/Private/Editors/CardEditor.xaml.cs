/*
 * Edit dialog for one card, bound to a CardEditorModel built from either a card or an optional id.
 * Each save raised by the model adds the card to a caller-supplied list unless already present. On
 * appearing, the page activates the model and then shows Save by user role.
 */
using System;
using System.Collections.Generic;

using DorvaLix.Core;

using Elravan.API;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Editors;

using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Editors
{
    public partial class CardEditor : DialogPage
    {
        private readonly CardEditorModel _model;
        /// <summary>
        /// The caller's list, grown on saves; stays null with the id constructor, so saves there
        /// update no list.
        /// </summary>
        private readonly IList<ICard> _listToSync;

        public CardEditor(ICard card, IList<ICard> listToSync = null) : base(true)
        {
            this.InitializeComponent();
            _listToSync = listToSync;
            _model = new CardEditorModel(card);
            _model.ItemSaved += _model_ItemSaved;
            this.BindingContext = _model;
        }
        public CardEditor(Guid? cardId, bool isUserCard = false) : base(true)
        {
            this.InitializeComponent();
            _model = new CardEditorModel(cardId, isUserCard);
            _model.ItemSaved += _model_ItemSaved;
            this.BindingContext = _model;
        }

        /// <summary>
        /// Save is offered to the users who may change the card's groups, the only edit saved.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _model.Activated(null);
            // Set after awaiting Activated, so it reads the model's state from then.
            this.SaveButton.IsVisible = _model.UserIsAgentOrHigher;
        }

        private void _model_ItemSaved(object sender, ICard card)
        {
            // Contains uses the card's equality, so saving one card twice adds it once.
            if(_listToSync != null && !_listToSync.Contains(card))
            {
                _listToSync.Add(card);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (_model?.IsModified ?? false)
            {
                // Leaves through Cancel, which asks before the edits are lost.
                _model.CancelCommand.Execute(null);
                // True consumes the press, so the page isn't popped here.
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
