/*
 * Wraps an IHeaderBase item in ItemViewModelBase without adding any behavior.
 */
using Elravan.API.Data.Accounting;

namespace Elravan.Mobile.ViewModel.Private.Accounting
{
    public class SettingsModel : ItemViewModelBase<IHeaderBase>
    {
        #region Constructor

        public SettingsModel(IHeaderBase item) : base(item)
        {

        }

        #endregion //Constructor
    }
}
