using DorvaLix.Core;
using Elravan.API.Data;

namespace Elravan.Mobile.ViewModel.Private.Editors
{
    /// <summary>
    /// ViewModel to house a check box view for each group
    /// </summary>
    public class CardGroupSelectorItem : BindableBase
    {
        /// <summary>
        /// Wraps one user group so the view can bind a checkbox to its selection state.
        /// </summary>
        public CardGroupSelectorItem(ICardGroup group)
        {
            Group = group;
        }

        /// <summary>
        /// The card group
        /// </summary>
        public ICardGroup Group { get; }
    }
}
