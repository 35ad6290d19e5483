using System;
using System.Globalization;
using Fitness.Shared.Components;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The caption of a logged set's amount: minutes for a time-only exercise, reps otherwise.
    /// </summary>
    public class RepsOrTimeConvertorLog : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SetComponent.GetSetTypePrefix(value is bool timeOnly && timeOnly ? 2 : 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
