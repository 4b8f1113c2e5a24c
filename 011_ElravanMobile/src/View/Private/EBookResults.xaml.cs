/*
 * A search-results page whose view model is built from the search options and set as the binding
 * context. When the model allows it, a toggle toolbar button is added. Appearing runs the model's
 * activation on a background task and shows any error message. Disappearing deactivates the model.
 */
using System;
using System.Threading.Tasks;
using Elravan.Document;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
	/// <summary>
	/// This is the thing that shows them on the screen.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EBookResults : CustomContentPage
	{
		/// <summary>
		/// Set only when options are non-null; the lifecycle handlers below expect it to be set.
		/// </summary>
		protected EBookResultsModel _model;

		/// <summary>
		/// Required by Xamarin Forms XAML
		/// </summary>
		public EBookResults()
		{
			InitializeComponent();
		}

		public EBookResults(DocumentSearchOptions options, bool isFromMyAds = false)
		{
			InitializeComponent();
			if (options != null)
			{
				_model = new EBookResultsModel(options, true, isFromMyAds);
				BindingContext = _model;
				AddToggle();
			}
		}

		protected void AddToggle()
		{
			if (_model.CanToggleAll)
			{
				// Index 0 puts the toggle before any toolbar items declared in XAML.
				ToolbarItems.Insert(0, new ToolbarItem
				{
					Text = "Toggle",
					IconImageSource = new FontImageSource
					{
						Glyph = _model.Icon,
						FontFamily = "FontAwesome Solid"
					},
					Command = _model.ToggleViewAllCommand
				});
			}
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			SetBackButton(true);
			try
			{
				// Any exception from the background activation is rethrown at this await and
				// caught below.
				await Task.Run(() => _model.Activated(this));
			}
			catch(Exception anException)
			{
				_model.BusyMessage = anException.Message;
			}
		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			// Because the method is async void, whatever hides the page does not wait for
			// deactivation to finish.
			await _model.Deactivated();
		}
	}
}
