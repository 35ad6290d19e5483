using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The icon of a workout log's mood, one per MoodId.
    /// </summary>
    public class MoodIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"resource://Fitness.Shared.Images.Icons.mood{value}.svg?assembly=Fitness.Shared";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
