/*
 * Binding converter between decimal amounts and currency text. Convert parses the value and
 * formats it with the "C" format of the current culture. ConvertBack keeps only the digits and
 * reads them as cents.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
    public class CurrencyConverter : IValueConverter
    {       
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.Parse(value.ToString()).ToString("C");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {                        
            var valueInString = Regex.Replace(value.ToString(), "\\D", "");

            if (valueInString.Length <= 0)
            {
                return decimal.Zero;
            }

            long valueInLong;

            if(!long.TryParse(valueInString,out valueInLong))
            {
                return decimal.Zero;
            }

            if(valueInLong <= 0)
            {
                return decimal.Zero;
            }
            else
            {
                // For example, "$12.34" becomes "1234", and 1234 / 100 gives 12.34, while empty,
                // all-zero or too-long digit strings return 0 in the checks above.
                return (decimal)valueInLong/100;
            }                           
        }
    }
}
