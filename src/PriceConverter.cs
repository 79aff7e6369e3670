using System;
using System.Windows;
using System.Windows.Data;

namespace ShoppingList
{
    public class PriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Rounds to two places, e.g. 1.386 shows as "1.39"; null converts to 0.
            return decimal.Round(System.Convert.ToDecimal(value), 2).ToString("n2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text that is not a number, or none, gives UnsetValue: the binding leaves the value as it was.
            return decimal.TryParse(System.Convert.ToString(value), out var result) ? (object)result : DependencyProperty.UnsetValue;
        }
    }
}
