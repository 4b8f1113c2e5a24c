/*
 * Base for single-item editors that leave the page after saving or cancelling, through
 * DoNavigateBack. That extension asks for confirmation when the item is modified and pops a modal
 * or normal page according to IsModal.
 */
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
    public class ItemViewModelBase<T> : ViewModelItem<T>
    {
        private bool _canNavigateBack;
        public ItemViewModelBase(T item) : base(item, new CommandCreator())
        {
            // Editors default to modal, so DoNavigateBack uses PopModalAsync unless a subclass
            // clears this.
            IsModal = true;
            CanNavigateBack = FrameModel.Current.Navigation?.NavigationStack.Count > 0;
        }
        
        public bool CanNavigateBack
        {
            get { return _canNavigateBack; }
            set { SetProperty(ref _canNavigateBack, value); }
        }

        protected override void OnItemChanged()
        {
            base.OnItemChanged();
            // A freshly assigned item counts as unmodified, and the save command's can-execute
            // state is re-evaluated when it is a Xamarin.Forms Command.
            IsModified = false;
            if (SaveCommand is Command command)
            {
                command.ChangeCanExecute();
            }
        }

        protected override async Task SaveItem()
        {
            await base.SaveItem();
            await this.DoNavigateBack();
        }

        protected override async Task DoCancel()
        {
            await this.DoNavigateBack();
        }
    }

    public static class ViewModelItemExtensions
    {
        public static async Task DoNavigateBack(this IViewModelItem model)
        {
            if (model.IsModified)
            {
                // DisplayAlert returns true for the accept button, so choosing "Stay Here" returns
                // without navigating.
                if (!await Application.Current.MainPage.DisplayAlert("Lose changes?", "Any changes you have made will be lost" + Environment.NewLine + Environment.NewLine + "Are you sure you want to leave this page?", "Leave and Lose Changes", "Stay Here"))
                {
                    return;
                }
            }
            if (model.IsModal)
            {
                await FrameModel.Current.Navigation.PopModalAsync();
            }
            else
            {
                await FrameModel.Current.Navigation.PopAsync();
            }
        }
    }
}
