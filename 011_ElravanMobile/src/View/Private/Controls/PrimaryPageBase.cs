/*
 * Builds one shared control template, chosen once from Settings.IsPC, for every page, and on each
 * appearance records the page as current, then activates its ads model and view model in turn.
 */
using DorvaLix.Core.ViewModels;
using Elravan.Mobile.ViewModel.Private;

namespace Elravan.Mobile.View.Private.Controls
{
	public class PrimaryPageBase : CustomContentPage
	{
		/// <summary>
		/// Static, so the first constructed page fixes the template for all later pages.
		/// </summary>
		static Xamarin.Forms.ControlTemplate _pageTemplate;
		
		public PrimaryPageBase()
		{
			if (_pageTemplate == null)
			{
				if (Settings.IsPC)
				{
					_pageTemplate = new Templates.PCPageBase();
				}
				else
				{
					_pageTemplate = new Templates.TabPageBase();
				}
			}

			this.ControlTemplate = _pageTemplate;

		}

		protected RotatingAdsModel AdsModel { get; set; }

		protected override async void OnAppearing()
		{
			base.OnAppearing();

            FrameModel.Current.CurrentPage = this;

            // Ads finish activating before the view model starts.
            if (AdsModel != null)
            {
                await AdsModel.Activated(null);
            }

			// A null or non-ViewModelBase BindingContext skips activation.
			var viewModel = this.BindingContext as ViewModelBase;

			if (viewModel!=null)
            {
                await viewModel.Activated(null);
            }

        }

	}
}
