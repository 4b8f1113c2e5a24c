namespace DorvaLix.Core
{
    /// <summary>
    /// UndoAction enum.
    /// </summary>
    public enum UndoAction
    {
        /// <summary>
        /// Undo.
        /// </summary>
        Undo = 0,
        /// <summary>
        /// Redo.
        /// </summary>
        Redo = 1,
        /// <summary>
        /// ItemAdded.
        /// </summary>
        ItemAdded = 2,
        /// <summary>
        /// ItemRemoved.
        /// </summary>
        ItemRemoved = 3,
        /// <summary>
        /// NotSpecified.
        /// </summary>
        NotSpecified = 4,
    }
}
