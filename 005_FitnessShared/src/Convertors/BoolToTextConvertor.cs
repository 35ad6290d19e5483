using System;
using System.Globalization;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The header of a group keyed by the IsBigMuscle flag: main muscles for true, small muscles
    /// for false.
    /// </summary>
    public class BoolToTextConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToBoolean(value) ? AppRes.MainMuscles : AppRes.SmallMuscle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
