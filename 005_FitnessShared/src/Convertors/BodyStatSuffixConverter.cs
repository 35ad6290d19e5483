using System;
using System.Globalization;
using Fitness.Shared.Helpers;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The unit shown after a body stat, from the stat's name (e.g. Weight gives kg or lbs).
    /// </summary>
    public class BodyStatSuffixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BodyStatsHelper.GetSuffix(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
