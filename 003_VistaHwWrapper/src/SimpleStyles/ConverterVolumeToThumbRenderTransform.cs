/*
 * Maps a volume fraction to a TranslateTransform that shifts the slider thumb, so the converted
 * value is only accepted where a Transform is expected.
 */
namespace SimpleStyles
{
	using global::System;
	using global::System.Globalization;
	using global::System.Windows;
	using global::System.Windows.Media;
	using global::System.Windows.Data;

	class ConverterVolumeToThumbRenderTransform : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(Transform))
			{
				throw new InvalidOperationException("ConverterVolumeToBrush: Target type must be Transform");
			}

			double volumeFactor = double.Parse(value.ToString());

			// Worked values: 0 gives (-1, 10), 0.5 gives (3, 0) and 1 gives (-1, -10). The X
			// offset peaks at mid volume, and Y falls as volume rises, which in WPF moves the
			// thumb up.
			double leftMod = (3 - 8 * Math.Abs(volumeFactor - 0.5));
			double topMod = (-20 * (volumeFactor - 0.5));

			return new TranslateTransform(leftMod, topMod);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
