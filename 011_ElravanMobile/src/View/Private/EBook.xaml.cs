using Elravan.API.Data;
using Elravan.Mobile.ViewModel.Private;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.View.Private
{
	/// <summary>
	/// Search for EBOOK redirects.
	/// </summary>
	public partial class EBook : CustomContentPage
	{
		/// <summary>
		/// Search model.
		/// </summary>
		SearchModel _model;
		/// <summary>
		/// Kept only so OnAppearing can tell a redirect-opened page from a plain one; null when
		/// opened without a redirect.
		/// </summary>
		ITocEntry _entry;

		/// <summary>
		/// Do not use!  Only for XAML.
		/// </summary>
		public EBook() => Initialize();

		/// <summary>
		/// Construct from redirect
		/// </summary>
		/// <param name="entryFromRedirect">Resolved redirect</param>
		public EBook(ITocEntry entryFromRedirect = null) => Initialize(entryFromRedirect);

		/// <summary>
		/// Used to create the object.
		/// </summary>
		void Initialize(ITocEntry entryFromRedirect = null)
		{
			InitializeComponent();

			// Stored before the model is built so the back button choice matches the model's
			// redirect.
			_entry = entryFromRedirect;

			_model = new SearchModel(entryFromRedirect);
			// Subscribe before binding so the first database-open message is not missed.
			_model.DatabaseIsOpen += _model_DatabaseIsOpen;
			BindingContext = _model;

			// Set the next view for all entry fields.
			CompanyName.NextView = CityName;
			CityName.NextView = StateName;
			StateName.NextView = County;
			County.NextView = PostalCode;
			PostalCode.NextView = Phone;
		}

		/// <summary>
		/// Called when the size changes (rotated, for example).  Change the layout of our columns based on the orientation.
		/// </summary>
		/// <param name="width">New width.</param>
		/// <param name="height">New height</param>
		protected override void OnSizeAllocated(double width, double height)
		{
			// Let Forms do its job.
			base.OnSizeAllocated(width, height);

			// Flip the stack to be horizontal if in landscape, else vertical.
			var isLandscape = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;
			OuterStack.Orientation = isLandscape ? StackOrientation.Horizontal : StackOrientation.Vertical;

			// Also change the various widths.
			EntryGrid.WidthRequest = isLandscape ? width * .6 : width;
			// In landscape the entry grid and ads split the width 60/40, so a 1000-wide page gives
			// 600 and 400; in portrait both take the full width.
			Ads.WidthRequest = isLandscape ? width * .4 : width;
			Ads.HeightRequest = Ads.WidthRequest;    // Keep the ads square.

			// Only one separator shows at a time: horizontal between stacked parts in portrait,
			// vertical between side-by-side parts in landscape.
			SeparatorH.IsVisible = !isLandscape;
			SeparatorV.IsVisible = isLandscape;
		}

		/// <summary>
		/// Called when the page is about to appear.  Check the database for configuration changes, and retrieve
		/// the configuration. 
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Set the back button.
			SetBackButton(_entry != null);

			// If the database is not open, put the focus on the first control.
			if (!_model.IsActivated && Settings.IsPC)
			{
				// Focus is set before awaiting activation, so it happens on first appearance only
				// while the model is not yet activated.
				CompanyName.InputControl.Focus();
			}

			// Ads start only after the search model has finished activating.
			await _model.Activated();

			// Also start the ads.
			if (Ads.BindingContext is RotatingAdsModel adModel)
				await adModel.Activated();
		}

		/// <summary>
		/// Called when database is initially opened.  Display a vital message if necessary.
		/// </summary>
		/// <param name="sender">Caller.</param>
		/// <param name="e">Event arguments.</param>
		void _model_DatabaseIsOpen(object sender, EventArgs e) => Messages.DisplayMessages(Elravan.API.Data.Communication.MessageAreas.EBookSearch);
	}
}
