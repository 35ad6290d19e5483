using System;
using System.Globalization;
using System.Linq;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The reps of all an exercise's rep sets together, e.g. sets of 12, 10 and 8 give "30 Reps".
    /// </summary>
    public class ReptotalCountConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is WorkoutExerciseMapping mapping))
                return "";

            return $"{mapping.WorkoutSetMappings.Where(s => s.SetTypeId == 1).Sum(s => s.AmountExec)} {AppRes.Reps}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
