/*
 * Page bound to a MyGroupingsModel that it creates once and keeps for its whole life. Each time
 * the page appears, it shows the back button and activates the model. It displays the messages for
 * the groupings area only when the model was not yet activated before that call.
 */
using Elravan.API.Data.Communication;
using Elravan.Mobile.View.Private.Controls;
using Elravan.Mobile.ViewModel.Private;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MyGroupings : CustomContentPage
  {
    // -------------------------------------------------------------------------------------------
    // Constructor
    // -------------------------------------------------------------------------------------------

    #region Constructor

    public MyGroupings()
    {
      InitializeComponent();

      _model = new MyGroupingsModel();
      // The same instance is kept in _model, so OnAppearing acts on the object the bindings read.
      BindingContext = _model;
    }

    #endregion

    // -------------------------------------------------------------------------------------------
    // Pivate Fields
    // -------------------------------------------------------------------------------------------

    #region Pivate Fields

    private readonly MyGroupingsModel _model;

    #endregion

    // -------------------------------------------------------------------------------------------
    // Overriden Methods
    // -------------------------------------------------------------------------------------------

    #region Overriden Methods

    protected override async void OnAppearing()
    {
      base.OnAppearing();

      SetBackButton(true);

      // Read before awaiting Activated, since activation may change IsActivated.
      var displayMessages = !_model.IsActivated;

      await _model.Activated();

      if (displayMessages)
      {
        // Awaited after activation completes, so the messages follow the model's activation.
        await Messages.DisplayMessages(MessageAreas.Groupings);
      }
    }

    #endregion
  }
}
