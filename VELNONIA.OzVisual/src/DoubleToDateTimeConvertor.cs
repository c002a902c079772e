/*
 * Converts between a double plot value and a DateTime for WPF bindings. It picks the direction
 * from the runtime type of the value, not from targetType, so Convert and ConvertBack behave the
 * same.
 */
using LidarWare.Tools;
using System;
using System.Windows.Data;

namespace VELNONIA.OzVisual
{
    public class DoubleToDateTimeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertDoubleOrDateTime(value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertDoubleOrDateTime(value, targetType);
        }

        /// <summary>
        /// A double is scaled by 10^10 into ticks, so 0.5 gives 5,000,000,000 ticks. The result is
        /// clamped to the DateTime range, so any negative double gives DateTime.MinValue.
        /// </summary>
        private object ConvertDoubleOrDateTime(object value, Type targetType)
        {
            // Only an exact boxed double or DateTime matches. A boxed float or int returns null,
            // and a null value throws at GetType.
            if (value.GetType() == typeof(double))
            {
                double data = (double)value;
                long ticks = (long)(data * 10000000000);
                if (ticks > DateTime.MaxValue.Ticks)
                {
                    ticks = DateTime.MaxValue.Ticks;
                }
                else if (ticks < DateTime.MinValue.Ticks)
                {
                    ticks = DateTime.MinValue.Ticks;
                }
                return new DateTime(ticks);
            }
            else if (value.GetType() == typeof(DateTime))
            {
                // The reverse direction is left entirely to Helper.ToPlotValue.
                return Helper.ToPlotValue((DateTime)value);
            }
            return null;
        }
    }
}
