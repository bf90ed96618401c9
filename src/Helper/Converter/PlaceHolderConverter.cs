/*
 * One-way Xamarin.Forms converter that shows the text "Consignee Address" when the bound value is
 * empty or only whitespace; any other value, including null, passes through unchanged, and
 * ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ValvoLix.Helper.Converter
{
    public class PlaceHolderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                if (string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return "Consignee Address";
                }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

 
}
