using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The arrow of a group header: up while the group is expanded, down while it is collapsed.
    /// </summary>
    public class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var arrow = value is bool isExpanded && isExpanded ? "arrow_up" : "arrow_down";
            return $"resource://Fitness.Shared.Images.Icons.{arrow}.svg?assembly=Fitness.Shared";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
