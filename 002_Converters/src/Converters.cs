/*
 * Two WPF value converters for one-way bindings: one turns a SuccessStatus value into a background
 * brush, the other turns an integer code from 0 to 3 into a Duplexing value. Neither converts
 * back, since both ConvertBack methods throw, so bindings using them must not be TwoWay.
 */
using BeltaLix.Enums;
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace Converters

{
    public class StatusConversion : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives white, which differs from the light gray used for any status not
            // listed below.
            if (value == null) return Brushes.White;
            // This unboxing cast throws InvalidCastException if value is boxed as an unrelated
            // type, such as a string.
            switch ((SuccessStatus)value)
            {
                case SuccessStatus.Uploaded:
                    return Brushes.LightYellow;
                case SuccessStatus.Downloaded:
                    return Brushes.LightBlue;
                case SuccessStatus.Exported:
                    return Brushes.LightPink;
                case SuccessStatus.Transformed:
                    return Brushes.LightGreen;
                case SuccessStatus.Modified:
                    return Brushes.YellowGreen;
                case SuccessStatus.Ptrans:
                    return Brushes.Yellow;
                default:
                    return Brushes.LightGray;
            }
        }
        public object ConvertBack(object value, Type targetType,object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    public class DuplexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Duplexing returnEnum;
            // Constant patterns match only a boxed int, so a long 2, a byte or the string "1"
            // falls to default and yields Single.
            switch (value)
            {
                case 0:
                    returnEnum = Duplexing.Single;
                    break;
                case 1:
                    returnEnum = Duplexing.Normal;
                    break;
                case 2:
                    returnEnum = Duplexing.SpecialBooklet;
                    break;
                case 3:
                    returnEnum = Duplexing.TumbleBooklet;
                    break;
                // Out-of-range codes such as 4 or -1 also map to Single, the same as code 0.
                default:
                    returnEnum = Duplexing.Single;
                    break;
            }
            return returnEnum;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
