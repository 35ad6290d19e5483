using System;
using System.Globalization;
using Fitness.Shared.Resx;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The BMI class: its name for ConverterParameter "text", its colour for "color". Below 18.5
    /// is underweight, below 25 normal, below 30 overweight, above that obese; 0 means unknown.
    /// </summary>
    public class BmiTextAndColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bmi = System.Convert.ToDouble(value ?? 0d);
            bool isText = (parameter as string) == "text";
            if (bmi <= 0)
                return isText ? (object)"" : Color.Default;
            if (bmi < 18.5)
                return isText ? (object)AppRes.Underweight : Color.Orange;
            if (bmi < 25)
                return isText ? (object)AppRes.Normal : Color.Green;
            if (bmi < 30)
                return isText ? (object)AppRes.Overweight : Color.Orange;
            return isText ? (object)AppRes.Obese : Color.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
