using System;
using System.Globalization;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// Names a group whose key is the flag given as parameter; for IsBigMuscle, main or small
    /// muscles.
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
