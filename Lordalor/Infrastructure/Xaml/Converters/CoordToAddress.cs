/*
 * Converts a latitude and longitude pair from a multi-binding into a text address by reverse
 * geocoding with Xamarin.Essentials. Convert checks the inputs, then blocks on FindAddress, which
 * writes its result into the _address field that Convert then returns.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Lordalor.Infrastructure.Xaml.Converters
{
    public class CoordToAddress : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a double, such as null while a binding is still unresolved,
            // makes the converter return false instead of a string.
            foreach (var item in values)
            {
                if (!(item is double))
                    return false;
            }
            // The first bound value is read as latitude and the second as longitude.
            double latitude = (double)values[0];
            double longitude = (double)values[1];
            // Blocks the calling thread until the lookup finishes; ConfigureAwait(false) inside
            // FindAddress lets its continuation resume off the caller's context.
            FindAddress(latitude, longitude).GetAwaiter().GetResult();
            return _address;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        private string _address = "";
        private async Task FindAddress(double latitude, double longitude)
        {
            // Reset first, so a lookup that fails or finds nothing yields an empty string rather
            // than the previous address.
            _address = "";
            try
            {
                var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude).ConfigureAwait(false);

                var placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    // The parts are joined with no separator, and a null part adds nothing to the
                    // string.
                    _address = placemark.Thoroughfare + placemark.SubAdminArea + placemark.AdminArea + placemark.PostalCode;
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (Exception)
            {
                // Handle exception that may have occurred in geocoding
            }
        }
    }
}
