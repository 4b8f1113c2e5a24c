/*
 * Shows a dialog page for editing a user card group by giving the group and an optional list to a
 * view model that the XAML binds to.
 */
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private.Editors;

namespace Elravan.Mobile.View.Private.Editors
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserGroupEditor : DialogPage
	{
		public UserGroupEditor (IUserCardGroup group, IList<IUserCardGroup> listToSync = null) : base(true)
		{
			this.InitializeComponent();
            // listToSync is passed on as given, and is null when the caller leaves it out.
            var model = new UserGroupEditorModel(group, listToSync);
            this.BindingContext = model;
        }
	}
}
