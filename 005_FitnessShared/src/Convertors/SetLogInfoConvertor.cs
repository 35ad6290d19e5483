using System;
using System.Globalization;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model.Shared;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// A set as one line: the amount in bold with its caption, then the weight when there is one,
    /// e.g. "12 Reps x 50 kg". With parameter "1" (the sets being tracked) the set number leads.
    /// </summary>
    public class SetLogInfoConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = new FormattedString();
            if (!(value is WorkoutSetMappingBase set))
                return text;

            if ((parameter as string) == "1")
                text.Spans.Add(new Span { Text = $"{set.SetNumber}. " });
            text.Spans.Add(new Span { Text = $"{set.AmountExec} ", FontAttributes = FontAttributes.Bold });
            text.Spans.Add(new Span { Text = SetComponent.GetSetTypePrefix(set.SetTypeId) });
            if (set.Weight > 0)
                text.Spans.Add(new Span { Text = $" x {set.Weight.GetWeightFormat()} {set.WeightUnitExec?.name}" });
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
