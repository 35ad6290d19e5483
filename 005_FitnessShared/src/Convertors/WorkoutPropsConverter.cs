/*
 * Turns a workout's numeric id into display text for XAML bindings. The parameter "location" picks
 * the location name; any other parameter, or none, picks the level name.
 */
using System;
using System.Globalization;
using Fitness.Shared.Components;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The text of a workout's LevelId (parameter "level") or LocationTypeId (parameter "location").
    /// </summary>
    public class WorkoutPropsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value becomes 0. A value that Convert.ToInt32 cannot convert throws.
            var id = System.Convert.ToInt32(value ?? 0);
            return (parameter as string) == "location" ? id.GetLocationName() : WorkoutPropsComponent.GetLevelName(id);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
