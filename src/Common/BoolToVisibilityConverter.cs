/*
 * Maps a bool to a WPF Visibility, where the parameter chooses whether false hides the element or
 * collapses it; other values pass through unchanged.
 */
namespace WordExpander.Common
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToVisibilityConverter : BaseConverter, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter the mode is 1, so false gives Hidden; any other number, such as 0
            // or 2, makes false give Collapsed.
            int i = parameter == null ? 1 : System.Convert.ToInt32(parameter);
            if (value is bool)
            {
                return ((bool)value) ? Visibility.Visible : (i == 1 ? Visibility.Hidden : Visibility.Collapsed);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((Visibility)value == Visibility.Visible)
            {
                return true;
            }
            return false;
        }
    }
}
