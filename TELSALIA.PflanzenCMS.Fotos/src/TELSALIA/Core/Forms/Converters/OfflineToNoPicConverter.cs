/*
 * One-way binding converter that swaps the bound picture value for a fallback image name when the
 * value is null or the connectivity service reports no connection.
 */
using System;
using System.Globalization;
using TELSALIA.Library.Interfaces;
using SELTARIX.Library.Services;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Converters
{
	public class OfflineToNoPicConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var connectionService = ((IApp)Xamarin.Forms.Application.Current).Kernel.Get<IConnectivityService>();

			// When given, the converter parameter as a string replaces the default fallback name;
			// otherwise the bound value passes through unchanged.
			return (value is null || !connectionService.IsConnected) ? (parameter is null ? "connectionfailed300x300.png" : System.Convert.ToString(parameter)) : value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
