/*
 * Converts an invoice header, a line item or an editor line-item view model into a display value
 * picked by a string parameter, such as a total, balance, address, due date, icon code or past-due
 * color. Each input type gets its own switch over the lower-cased parameter. Any type or key not
 * matched falls through to null. ConvertBack throws, so the converter only works in one-way
 * bindings.
 */
using System;
using System.Globalization;

using DorvaLix.Core;

using Elravan.API.Data.Accounting;
using Elravan.API.Models.Accounting;
using Elravan.Couchbase.Accounting;

using Xamarin.Forms;

namespace Elravan.Mobile.Converters.Accounting
{
    public class InvoiceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is Header)
            {
                Header header = (Header)value;
                if (parameter is String)
                {
                    // The parameter is lower-cased first, so "Balance" and "BALANCE" both reach
                    // the "balance" case.
                    switch (((String)parameter).ToLower())
                    {
                        case "total":
                            return header.LineItems.TotalAmount();
                        case "balance":
                            return header.BalanceDue();
                        case "address":
                            return header.FullAddress();
                        case "dueby":
                            return header.DueBy();
                        case "icon":
                            // The icon comes from a CodeValueAttribute on the header's
                            // InvoiceType; without that attribute the binding gets null.
                            DorvaLix.Core.CodeValueAttribute cva = header.InvoiceType.GetCustomAttribute<DorvaLix.Core.CodeValueAttribute>();
                            if (cva == null)
                            {
                                return null;
                            }
                            return cva.CodeValue.ToString();
                        case "pastdue_color":
                            // A past-due header gets the "DarkRed" color from the application
                            // resources; any other header gets Color.Default.
                            return (header.IsPastDue() ? (Color)Application.Current.Resources["DarkRed"] : Color.Default);
                    }
                }
            }
            if (value is LineItem)
            {
                LineItem item = (LineItem)value;
                if (parameter is String)
                {
                    switch (((String)parameter).ToLower())
                    {
                        case "total":
                            return item.Total();
                        case "qa":
                            // The string is formatted with the current culture, not the culture
                            // argument; quantity 3 and amount 4.5 give "3 x $4.50" under en-US.
                            return String.Format("{0:N0} x {1:C2}", item.Quantity, item.Amount);
                    }
                }
            }
            if (value is InvoiceEditorLineItemViewModel)
            {
                InvoiceEditorLineItemViewModel item = (InvoiceEditorLineItemViewModel)value;
                if (parameter is String)
                {
                    switch (((String)parameter).ToLower())
                    {
                        case "total":
                            return item.Total;
                        case "qa":
                            return String.Format("{0:N0} x {1:C2}", item.Quantity, item.Amount);
                    }
                }
            }
            // Reached for null, for an unrecognised type, for a non-string parameter or for an
            // unknown key.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
