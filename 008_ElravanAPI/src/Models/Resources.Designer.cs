namespace Elravan.API.Models
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Elravan.API.Models.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string AccountDetails_NotConnectedMessage => ResourceManager.GetString("AccountDetails_NotConnectedMessage", resourceCulture);

        internal static string AcountDetails_Title => ResourceManager.GetString("AcountDetails_Title", resourceCulture);

        internal static string Agent_GrantAccessToVolume => ResourceManager.GetString("Agent_GrantAccessToVolume", resourceCulture);

        internal static string CreateAccount_Title => ResourceManager.GetString("CreateAccount_Title", resourceCulture);

        internal static string Delete_Command => ResourceManager.GetString("Delete_Command", resourceCulture);

        internal static string EditProfile_Title => ResourceManager.GetString("EditProfile_Title", resourceCulture);

        internal static string Email_Command => ResourceManager.GetString("Email Command", resourceCulture);

        internal static string Favorite_DeleteCommand => ResourceManager.GetString("Favorite_DeleteCommand", resourceCulture);

        internal static string Favorite_ViewCommand => ResourceManager.GetString("Favorite_ViewCommand", resourceCulture);

        internal static string FirmDoesNotHaveVolume => ResourceManager.GetString("FirmDoesNotHaveVolume", resourceCulture);

        internal static string Invoice_CopyCommand => ResourceManager.GetString("Invoice_CopyCommand", resourceCulture);

        internal static string Invoice_EditCommand => ResourceManager.GetString("Invoice_EditCommand", resourceCulture);

        internal static string Invoice_PaymentCommand => ResourceManager.GetString("Invoice_PaymentCommand", resourceCulture);

        internal static string Invoice_PrintCommand => ResourceManager.GetString("Invoice_PrintCommand", resourceCulture);

        internal static string InvoiceEditor_DeleteLineItem_Title => ResourceManager.GetString("InvoiceEditor_DeleteLineItem_Title", resourceCulture);

        internal static string InvoiceEditor_DeletePayment_Title => ResourceManager.GetString("InvoiceEditor_DeletePayment_Title", resourceCulture);

        internal static string InvoiceEditor_Title => ResourceManager.GetString("InvoiceEditor_Title", resourceCulture);

        internal static string InvoiceSettings_Title => ResourceManager.GetString("InvoiceSettings_Title", resourceCulture);

        internal static string MyAds_NoAds => ResourceManager.GetString("MyAds_NoAds", resourceCulture);

        internal static string MyAds_NotConnectedMessage => ResourceManager.GetString("MyAds_NotConnectedMessage", resourceCulture);

        internal static string MyAds_Title => ResourceManager.GetString("MyAds_Title", resourceCulture);

        internal static string MyFirm_Title => ResourceManager.GetString("MyFirm_Title", resourceCulture);

        internal static string Phone_Command => ResourceManager.GetString("Phone_Command", resourceCulture);

        internal static string Products_ActivateCommand => ResourceManager.GetString("Products_ActivateCommand", resourceCulture);

        internal static string Products_DeactivateCommand => ResourceManager.GetString("Products_DeactivateCommand", resourceCulture);

        internal static string Products_EditCommand => ResourceManager.GetString("Products_EditCommand", resourceCulture);

        internal static string StaffApi_AuthFailure => ResourceManager.GetString("StaffApi_AuthFailure", resourceCulture);

        internal static string Supply_Intializing => ResourceManager.GetString("Supply_Intializing", resourceCulture);

        internal static string Supply_NotConnectedMessage => ResourceManager.GetString("Supply_NotConnectedMessage", resourceCulture);

        internal static string Supply_Saving => ResourceManager.GetString("Supply_Saving", resourceCulture);

        internal static string Supply_Title => ResourceManager.GetString("Supply_Title", resourceCulture);

        internal static string Supply_Verifying => ResourceManager.GetString("Supply_Verifying", resourceCulture);

        internal static string VolumeEditor_TooManyUsers => ResourceManager.GetString("VolumeEditor_TooManyUsers", resourceCulture);
    }
}
