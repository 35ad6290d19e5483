using System;
using System.Globalization;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The caption of a set's amount for the set type picked (reps, minutes or until failure).
    /// </summary>
    public class RepsOrTimeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SetType setType ? SetComponent.GetSetTypePrefix(setType.id) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
