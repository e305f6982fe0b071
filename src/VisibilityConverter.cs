/*
 * Converts a bool into a WPF Visibility for one-way bindings, where true means hidden. True gives
 * Collapsed, while false or any non-bool gives Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SoftwareUpdateUtility
{
	public class VisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
    		// Null or a non-bool value counts as false, so the element stays visible.
    		bool hidden = (value is bool) ? (bool)value : false;
 		    return !hidden ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only the source-to-target direction is supported, so two-way bindings throw here.
			throw new NotSupportedException();
		}
	}
}
