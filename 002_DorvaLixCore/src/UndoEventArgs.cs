using System;

namespace DorvaLix.Core
{
    /// <summary>
    /// UndoEventArgs class: the item and the action of an undo event.
    /// </summary>
    public class UndoEventArgs : EventArgs
    {
        public UndoEventArgs( IUndoItem item, UndoAction action )
        {
            Item = item;
            Action = action;
        }

        public IUndoItem Item { get; }

        public UndoAction Action { get; }
    }
}
