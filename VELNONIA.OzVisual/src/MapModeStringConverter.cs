/*
 * Maps a MapStyle to a display label for one-way bindings. Three styles have labels, and
 * ConvertBack is not supported.
 */
using LidarWare.Tools;
using System;
using System.Windows.Data;

namespace VELNONIA.OzVisual
{
    public class MapModeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null for a null value and for any MapStyle that has no case below, so both
            // return null.
            string modeString = null;
            if (value != null)
            {
                // The value must be a boxed MapStyle or its underlying integer; an unrelated type
                // throws InvalidCastException.
                switch ((MapStyle)value)
                {
                    case MapStyle.AerialWithLabels:
                        modeString = "卫星";
                        break;
                    case MapStyle.HybridWithLabels:
                        modeString = "卫星+道路";
                        break;
                    case MapStyle.Road:
                        modeString = "道路";
                        break;
                }
            }

            return modeString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
