using System;
using System.Globalization;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Converters
{
	/// <summary>
	/// Shows a count only when it is not zero.
	/// </summary>
	public class NotZeroToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToInt64(value) != 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only.
			throw new NotSupportedException();
		}
	}
}
