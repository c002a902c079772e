/*
 * Turns an OzDetectMode into its localized label from the project resources for one-way display. A
 * null value or an unlisted mode gets a fixed fallback text, and ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using VELNONIA.OzVisual.Properties;

namespace VELNONIA.OzVisual
{
    public class OzDetectModeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returned when the value is null or is none of the three modes below.
            string modeString = "Unkonwn Mode";

            if (value != null)
            {
                // A non-null value of an unrelated type throws InvalidCastException when unboxed.
                switch ((OzData.OzDetectMode)value)
                {
                    case OzData.OzDetectMode.FixedSustained:
                        modeString = Resources.OzDetectMode_FixedSustained;
                        break;
                    case OzData.OzDetectMode.FixedIntermittent:
                        modeString = Resources.OzDetectMode_FixedIntermittent;
                        break;
                    case OzData.OzDetectMode.Sailing:
                        modeString = Resources.OzDetectMode_Sailing;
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
