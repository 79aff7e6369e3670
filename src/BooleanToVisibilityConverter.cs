/*
 * Value converter for bindings: any value that System.Convert.ToBoolean reads as true shows the
 * element, and false collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ShoppingList
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (System.Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Collapsed or any other value gives false.
            return value.Equals(Visibility.Visible);
        }
    }
}
