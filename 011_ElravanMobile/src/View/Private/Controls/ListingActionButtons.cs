/*
 * Builds a listing's action buttons: fetches the wrapper's action list asynchronously, then adds
 * one button per primary action plus a "More" button when secondary actions exist.
 */
using Elravan.Document.Interaction;
using Elravan.Mobile.ViewModel.Private.BookHelpers;
using Xamarin.Essentials;

namespace Elravan.Mobile.View.Private.Controls
{
    public class ListingActionButtons : ActionsControlBase<ListingWrapper>
    {
        protected override void CreateButtons(ListingWrapper wrapper)
        {
            // Queued on the main thread, so CreateButtons returns before any button exists;
            // ConfigureAwait(true) keeps the continuation on that thread for CreateButton.
            MainThread.BeginInvokeOnMainThread(async () =>
                                               {
                                                   ActionItemList wrapperActions = await wrapper.GetActionsAsync()
                                                                                                .ConfigureAwait(true);
                                                   // A null action list yields no buttons, not even
                                                   // More.
                                                   if (wrapperActions != null)
                                                   {
                                                       foreach (ActionItem actionItem in wrapperActions.Actions(
                                                        ActionPriorities.Primary))
                                                           CreateButton(actionItem.Icon, actionItem.ShortName,
                                                                        wrapper.ActionCommand, actionItem,
                                                                        ActionButtonColors.NotSet);

                                                       // Unlike primary buttons, which pass their
                                                       // ActionItem to ActionCommand, More passes null to
                                                       // MoreCommand.
                                                       if (wrapperActions.HasSecondary)
                                                           CreateButton("\uf141", "More", wrapper.MoreCommand, null,
                                                                        ActionButtonColors.NotSet);
                                                   }
                                               });
        }
    }
}
