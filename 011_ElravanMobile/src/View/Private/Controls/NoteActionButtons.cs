/*
 * Builds the action buttons for a note. Edit (only when IncludeEdit is set) and Delete are offered
 * only if the current database user may edit the note. After them comes either a Set Complete
 * button, when the note needs follow-up, or an empty placeholder. Each button carries a
 * NoteActionItem that pairs the action with its note.
 */
using Elravan.API.Data;

namespace Elravan.Mobile.View.Private.Controls
{
    public class NoteActionButtons : ActionsControlBase<INote>
    {
        protected override void CreateButtons(INote note)
        {
            if (note.CanEdit(Couchbase.Database.Current.User))
            {
                if (IncludeEdit)
                    CreateButton("\uF044", "Edit", null, new NoteActionItem() { Action = NoteActions.Edit, Note = note }, ActionButtonColors.Yellow);
                CreateButton("\uF057", "Delete", null, new NoteActionItem() { Action = NoteActions.Delete, Note = note }, ActionButtonColors.Red);
            }

            if (note.NeedsFollowup())
                CreateButton("\uF00C", "Set Complete", null, new NoteActionItem() { Action = NoteActions.Complete, Note = note }, ActionButtonColors.Green);
            else
                CreateEmptyButton();
        }
    }

    public struct NoteActionItem
    {
        public NoteActions Action { get; set; }
        public INote Note { get; set; }
    }
}
