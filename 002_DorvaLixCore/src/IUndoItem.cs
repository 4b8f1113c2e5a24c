namespace DorvaLix.Core
{
    /// <summary>
    /// IUndoItem inteface
    /// </summary>
    public interface IUndoItem
    {
        /// <summary>
        /// Undo method
        /// </summary>
        /// <returns></returns>
        bool Undo();

        /// <summary>
        /// Gets the CanRedo property.
        /// </summary>
        bool CanRedo { get; }

        /// <summary>
        /// Redo method
        /// </summary>
        /// <returns></returns>
        bool Redo();

        /// <summary>
        /// Gets the Text property.
        /// </summary>
        string Text { get; }
    }
}
