/*
 * Turns a Range<DateTimeOffset> into a start-to-end clock label for bindings, for example 09:00 -
 * 10:30. Any other value falls back to its ToString, null stays null, and converting back is not
 * supported.
 */
using Lordalor.Infrastructure.Ranges;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lordalor.Pages.Reservations
{
    public class DateTimeOffsetRangeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var range = value as Range<DateTimeOffset>;
            // The escaped colon keeps ':' whatever the culture's separator, and each time shows
            // its own offset's clock.
            if (range != null)
                return $"{range.Min.DateTime:HH\\:mm} - {range.Max.DateTime:HH\\:mm}";

            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
