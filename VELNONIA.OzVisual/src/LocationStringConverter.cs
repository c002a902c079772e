/*
 * Formats a bound GeoLocation as text through GeoHelper.GetLocationStringFormat for one-way
 * display, and shows a fixed placeholder when the value is null.
 */
using System;
using System.Windows.Data;
using LidarWare.Tools;

namespace VELNONIA.OzVisual
{
    public class LocationStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string locationString = null;
            if (value != null)
            {
                // Any non-null value must be a GeoLocation, or the cast throws
                // InvalidCastException.
                GeoLocation location = (GeoLocation)value;
                locationString = GeoHelper.GetLocationStringFormat(location);
            }
            else
            {
                locationString = "无定位信息";
            }

            return locationString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Convert is supported, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
