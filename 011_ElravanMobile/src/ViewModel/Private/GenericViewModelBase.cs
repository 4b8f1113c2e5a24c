/*
 * Base view model that exposes a back command popping the current page from the frame's navigation
 * stack.
 */
using DorvaLix.Core.ViewModels;
using System;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
    public class GenericViewModelBase : ViewModelBase
    {
        private bool _canNavigateBack;
        public GenericViewModelBase()
        {
            // A null Navigation makes the lifted comparison false, which also disables
            // NavigateBackCommand through its can-execute check.
            CanNavigateBack = FrameModel.Current.Navigation?.NavigationStack.Count > 0;
            NavigateBackCommand = new Command(
                async () =>
                {
                    await FrameModel.Current.Navigation.PopAsync();
                },
                () => CanNavigateBack);
        }

        public bool CanNavigateBack
        {
            get { return _canNavigateBack; }
            set { SetProperty(ref _canNavigateBack, value); }
        }

        public Command NavigateBackCommand { get; }
    }
}
