using System;
using System.Globalization;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The total weight lifted in a workout log, with the log's unit, e.g. "1,250 kg".
    /// </summary>
    public class WeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is WorkoutLog log))
                return "";

            return $"{log.totalWeightLifted.GetValueOrDefault().GetWeightFormat()} {(log.WeightUnitId == 1 ? AppRes.kgSign : AppRes.lbsSign)}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
