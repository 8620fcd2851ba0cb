/*
 * Links the volume slider to the alarm's on state: a volume of zero means off and any other value
 * means on. Converting from the state works only for off, which gives a volume of 0.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace Alarm.Presentation
{
	public class VolumeToIsOnConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(!(bool)value)
			return 0;
			else throw new NotImplementedException("Это не должно вызываться. Будильник нельзя включать никаким другим способом, кроме как слайдером");
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any non-zero volume, however small, counts as on.
			if((double)value == 0)
				return false;
			else
				return true;
		}
	}
}
