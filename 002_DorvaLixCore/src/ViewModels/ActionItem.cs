using System.Windows.Input;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// An action offered for an item: its text and icon and the command it runs.
    /// </summary>
    public class ActionItem
    {
        /// <summary>
        /// Gets or sets the text shown.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the icon (a glyph of the icon font).
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the command run.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the parameter handed to the command.
        /// </summary>
        public object CommandParameter { get; set; }

        /// <summary>
        /// Gets or sets data the action carries for its handler.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets whether this is the main action.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets whether the action deletes or removes something.
        /// </summary>
        public bool IsDestructive { get; set; }
    }
}
