/*
 * Sets up the app's main Shell by mapping route names to page types, then binds the Shell to the
 * shared FrameModel instance after handing that instance this Shell's navigation.
 */
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainShell : Shell {
		public MainShell() {
			InitializeComponent();

			// Each name maps to a page type, so navigating to that route name builds the matching
			// page.
			Routing.RegisterRoute("search", typeof(EBook));
			Routing.RegisterRoute("contents", typeof(EBookContents));
			Routing.RegisterRoute("tasks", typeof(Tasks));
			Routing.RegisterRoute("results", typeof(EBookResults));
			Routing.RegisterRoute("resultsList", typeof(EBookResultsList));
			Routing.RegisterRoute("contacts", typeof(Contacts));
			Routing.RegisterRoute("notes_contacts", typeof(NotesContacts));

			FrameModel frameModel = FrameModel.Current;
			// The shared model gets this Shell's Navigation before becoming the binding context.
			FrameModel.Current.Navigation = this.Navigation;
			BindingContext = frameModel;
		}
	}
}
