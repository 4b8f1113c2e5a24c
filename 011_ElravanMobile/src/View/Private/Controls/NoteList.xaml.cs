/*
 * Actions a note list can raise: edit, delete or complete.
 */
using Elravan.Mobile.ViewModel.Private;

using DorvaLix.Core;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls
{
	public enum NoteActions
	{
		NotSet,
		Edit,
		Delete,
		Complete
	}
}
