/*
 * Builds the swipe buttons for a listing. It fetches the listing's actions on the main thread,
 * adds one button for each primary action, and adds a More button when secondary actions exist.
 */
using Elravan.Document.Interaction;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Xamarin.Essentials;

namespace Elravan.Mobile.View.Private.BookHelpers.Templates
{
    public class ActionSwipeTemplate : ActionsControlBase<ListingWrapper>
    {
        protected override void CreateButtons(ListingWrapper wrapper)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Awaiting without ConfigureAwait(false) keeps CreateButton on the main thread.
                var actions = await wrapper.GetActionsAsync();
                // When no actions come back, no buttons are created.
                if(actions != null)
                {
                    foreach (var action in actions.Actions(ActionPriorities.Primary))
                    {
                        CreateButton(action.Icon, action.ShortName, wrapper.ActionCommand, action, ActionButtonColors.NotSet);
                    }

                    // The More button carries no action object and runs MoreCommand instead of
                    // ActionCommand.
                    if (actions.HasSecondary) CreateButton("\uf141", "More", wrapper.MoreCommand, null, ActionButtonColors.NotSet);
                }
            });
        }
    }
}
