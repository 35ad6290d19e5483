using System;
using System.Globalization;
using Fitness.Shared.Helpers;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A body stat with its unit; the parameter is the stat's name, e.g. 180 and Height give
    /// "180 cm".
    /// </summary>
    public class NumericToBodyStatConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = Math.Round(System.Convert.ToDouble(value ?? 0d), 1);
            return $"{number.ToString(culture)} {BodyStatsHelper.GetSuffix(parameter)}".TrimEnd();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
