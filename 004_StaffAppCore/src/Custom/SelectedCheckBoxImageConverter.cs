/*
 * Maps a bool to the file name of the checked or unchecked checkbox image for bindings, and
 * returns null for any other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
	public class SelectedCheckBoxImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool boolValue))
				return null;
			return boolValue ? "checkbox_checked.png" : "checkbox_unchecked.png";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
