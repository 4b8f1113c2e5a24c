/*
 * Reports whether invoice settings accept any credit card: true once PaymentsAccepted has the
 * American Express, Discover, MasterCard or Visa flag fully set, otherwise false. The settings
 * must not be null.
 */
namespace Elravan.API.Data.Accounting
{
    public static class IInvoiceSettingsHelpers
    {
        public static bool AcceptsCreditCards(this IInvoiceSettings settings)
        {
            // Checks run in this order and stop at the first match.
            if ((settings.PaymentsAccepted & PaymentAcceptanceTypes.AmericanExpress) == PaymentAcceptanceTypes.AmericanExpress)
            {
                return true;
            }
            if ((settings.PaymentsAccepted & PaymentAcceptanceTypes.Discover) == PaymentAcceptanceTypes.Discover)
            {
                return true;
            }
            if ((settings.PaymentsAccepted & PaymentAcceptanceTypes.MasterCard) == PaymentAcceptanceTypes.MasterCard)
            {
                return true;
            }
            if ((settings.PaymentsAccepted & PaymentAcceptanceTypes.Visa) == PaymentAcceptanceTypes.Visa)
            {
                return true;
            }

            return false;
        }
    }
}
