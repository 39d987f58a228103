/*
 * WPF binding converter that keeps only the left and right sides of a Thickness and sets top and
 * bottom to zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PremiumPlugInTemplate.Resources
{
    public class ThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing means the bound value must be a Thickness.
            Thickness thickness = (Thickness)value;
            // For example, (5, 3, 7, 2) becomes (5, 0, 7, 0).
            return new Thickness(thickness.Left, 0, thickness.Right, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
