/*
 * Creates its own RotatingAdsModel as the binding context, and Activate hands that model's
 * Activated call to a background task.
 */
using Elravan.Mobile.ViewModel.Private;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.Controls 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RotatingAds : ContentView 
	{
		private readonly RotatingAdsModel _model;

		public RotatingAds()
		{
			InitializeComponent();

			_model = new RotatingAdsModel();
			BindingContext = _model;
		}

		public void Activate()
		{
			// The task is not awaited, so Activate returns at once.
			Task.Run(() => _model.Activated(null));
		}
	}
}
