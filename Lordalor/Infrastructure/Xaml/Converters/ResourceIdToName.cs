/*
 * Declares a value converter whose Convert and ConvertBack both throw NotImplementedException, so
 * a binding through it produces no value in either direction.
 */
using System;
using Xamarin.Forms;

namespace Lordalor.Infrastructure.Xaml.Converters
{
    public class ResourceIdToName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
