/*
 * Turns AverageType values into display text for WPF bindings, in one direction only. Convert
 * passes each non-null value to GetAverageTypeName, which maps every handled enum member to a
 * fixed Chinese label giving its number and unit.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class AverageTypeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value yields null rather than a label. Any non-null value must be an
            // AverageType, or the cast throws.
            if (value == null)
                return null;
            else
                return GetAverageTypeName((AverageType)value);
        }

        /// <summary>
        /// Labels are never parsed back, so this converter suits only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        public static string GetAverageTypeName(AverageType avgType)
        {
            // A value the switch does not handle, such as an undefined integer cast to
            // AverageType, falls through and returns this empty string.
            string r = "";
            switch (avgType)
            {
                case AverageType.DoNotUse:
                    r = "不使用";
                    break;
                case AverageType._20s:
                    r = "20 秒";
                    break;
                case AverageType._30s:
                    r = "30 秒";
                    break;
                case AverageType._40s:
                    r = "40 秒";
                    break;
                case AverageType._50s:
                    r = "50 秒";
                    break;
                case AverageType._1m:
                    r = "1 分钟";
                    break;
                case AverageType._2m:
                    r = "2 分钟";
                    break;
                case AverageType._3m:
                    r = "3 分钟";
                    break;
                case AverageType._4m:
                    r = "4 分钟";
                    break;
                case AverageType._5m:
                    r = "5 分钟";
                    break;
                case AverageType._10m:
                    r = "10 分钟";
                    break;
                case AverageType._15m:
                    r = "15 分钟";
                    break;
                case AverageType._30m:
                    r = "30 分钟";
                    break;
                case AverageType._1h:
                    r = "1 小时";
                    break;
            }
            return r;
        }
    }
}
