using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The favourite icon: a full heart for a favourite, an outlined one otherwise.
    /// </summary>
    public class FavoriteConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value is bool isFavorite && isFavorite ? "favorite" : "favorite_border";
            return $"resource://Fitness.Shared.Images.Icons.{icon}.svg?assembly=Fitness.Shared";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
