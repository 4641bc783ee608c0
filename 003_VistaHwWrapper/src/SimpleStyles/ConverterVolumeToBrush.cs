/*
 * Turns a volume fraction into one of nine volume-thumb brushes from the application resources. A
 * separate mute brush takes precedence whenever the shared device state reports mute. The
 * conversion is one-way, so converting back throws NotSupportedException.
 */
namespace SimpleStyles
{
	using global::System;
	using global::System.Globalization;
	using global::System.Windows;
	using global::System.Windows.Data;
	using global::System.Windows.Media;

    class ConverterVolumeToBrush : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(Brush))
			{
				throw new InvalidOperationException("ConverterVolumeToBrush: Target type must be brush");
			}

			// The value is parsed from its string form with the current culture, so a null value
			// throws. The steps are eighths: 0.6 passes the 0.5 test and gives Volume4, exactly
			// 0.5 falls to Volume3, and anything at or below 0.125, including negatives, gives
			// Volume0.
			double volumeFactor = double.Parse(value.ToString());

			bool mute = false;
			// With no device state instance, the thumb is treated as not muted.
			if (DhtWmc.Code.DeviceState.Instance != null)
				mute = DhtWmc.Code.DeviceState.Instance.Mute;
			if (mute)
				return Application.Current.TryFindResource("ThumbImageBrushVolume0_mute");
			else if (volumeFactor > 0.875)
				return Application.Current.TryFindResource("ThumbImageBrushVolume7");
			else if (volumeFactor > 0.75)
				return Application.Current.TryFindResource("ThumbImageBrushVolume6");
			else if (volumeFactor > 0.625)
				return Application.Current.TryFindResource("ThumbImageBrushVolume5");
			else if (volumeFactor > 0.5)
				return Application.Current.TryFindResource("ThumbImageBrushVolume4");
			else if (volumeFactor > 0.375)
				return Application.Current.TryFindResource("ThumbImageBrushVolume3");
			else if (volumeFactor > 0.25)
				return Application.Current.TryFindResource("ThumbImageBrushVolume2");
			else if (volumeFactor > 0.125)
				return Application.Current.TryFindResource("ThumbImageBrushVolume1");
			else
				return Application.Current.TryFindResource("ThumbImageBrushVolume0");

		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
