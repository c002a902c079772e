/*
 * Shows a bool as either the default-parameter label or the custom-parameter label, for one-way
 * display.
 */
using System;
using System.Windows.Data;

namespace VELNONIA.OzVisual
{
    public class UseDefaultParamToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a bool, so null or any other type throws.
            if ((bool)value)
                return "默认";
            else
                return "自定义";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
