/*
 * One-way converter that pulls the new text out of TextChangedEventArgs; converting back always
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LIMS.Converter
{
    public class TextChangedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of any other type becomes null through the cast.
            return (value as TextChangedEventArgs).NewTextValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
