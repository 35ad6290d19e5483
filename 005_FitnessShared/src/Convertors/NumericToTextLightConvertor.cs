using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A total in bold followed by its caption (the parameter) in the light font, e.g. "12 Workouts".
    /// </summary>
    public class NumericToTextLightConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new FormattedString
            {
                Spans =
                {
                    new Span { Text = $"{value ?? 0} ", FontAttributes = FontAttributes.Bold },
                    new Span { Text = parameter as string, FontFamily = "FontLight" }
                }
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
