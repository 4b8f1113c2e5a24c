/*
 * Actions a contact list can raise: edit, delete, call phone, call mobile or email.
 */
using Elravan.Couchbase.User;
using Elravan.Mobile.ViewModel.Private;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
	public enum ContactActions
	{
		NotSet,
		Edit,
		Delete,
		CallPhone,
		CallMobile,
		Email
	}
}
