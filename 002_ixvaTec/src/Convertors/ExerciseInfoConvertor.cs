/*
 * Builds a FormattedString summary for an exercise from a boxed exercise id: a bold muscle label
 * followed by the exercise's category name, then a bold equipment label followed by a list of
 * equipment names. Each half opens its own database connection, loads the exercise synchronously
 * and has its own try/catch, so a failure in the category half still lets the equipment half run.
 * Missing or failing data shows as gray "n/a". Labels use a larger font than values, and both
 * sizes depend on the device idiom.
 */
using System;
using System.Globalization;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using Xamarin.Forms;
using FreshMvvm;
using Fitness.Shared.Helpers;
using ixvaTec.Database;

namespace ixvaTec.Convertors
{
    public class ExerciseInfoConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Phones get 10-point labels and 8-point values; other idioms get 16 and 12.
            int fontSize = Device.Idiom == TargetIdiom.Phone ? 10 : 16;
            int fontSizeItem = Device.Idiom == TargetIdiom.Phone ?  8 : 12;
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span
            {
                Text = AppRes.Muscle + "  ",
                ForegroundColor = Color.Black,
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold
            });

            try
            {
                // A null or blank id ends conversion here, so the result holds only the muscle
                // label and "n/a", with no equipment section.
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    formattedString.Spans.Add(new Span
                    {
                        Text = "n/a",
                        ForegroundColor = Color.Gray,
                        FontSize = fontSizeItem,
                    });
                    return formattedString;
                }

                // The value must be a boxed int; any other type throws InvalidCastException, which
                // the catch turns into "n/a".
                int Exerciseid = (int)value;
                ixvaTecDB db = new ixvaTecDB(true);
                // Task.Run moves the async query off the calling thread, and .Result blocks until
                // it completes, because Convert must return synchronously.
                Fitness.Shared.Database.Model.Exercise exercise = System.Threading.Tasks.Task.Run(async () => { return await db.GetExerciseAsync(Exerciseid); }).Result;
                // The category counts only when its id is positive; a null category, or an id of
                // zero or less, falls back to "n/a".
                if (exercise != null && exercise.ExerciseCategory?.id > 0)
                    formattedString.Spans.Add(new Span
                    {
                        Text = exercise.ExerciseCategory.name,
                        ForegroundColor = Color.Gray,
                        FontSize = fontSizeItem
                    });
                else
                    formattedString.Spans.Add(new Span
                    {
                        Text = "n/a",
                        ForegroundColor = Color.Gray,
                        FontSize = fontSizeItem
                    });

            }
            catch (Exception e)
            {
                formattedString.Spans.Add(new Span
                {
                    Text = "n/a",
                    ForegroundColor = Color.Gray,
                    FontSize = fontSizeItem
                });

                // The failure is reported without the value, and the equipment section below still
                // runs.
                ExceptionComponent.Report<object>(e);
            }


            formattedString.Spans.Add(new Span
            {
                Text = "   " + AppRes.Equipment + "  ",
                ForegroundColor = Color.Black,
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold
            });

            try
            {
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    formattedString.Spans.Add(new Span
                    {
                        Text = "n/a",
                        ForegroundColor = Color.Gray,
                        FontSize = fontSizeItem,
                    });
                    return formattedString;
                }

                int Exerciseid = (int)value;
                ixvaTecDB db = new ixvaTecDB(true);
                Fitness.Shared.Database.Model.Exercise exercise = System.Threading.Tasks.Task.Run(async () => { return await db.GetExerciseAsync(Exerciseid); }).Result;
                int count = 0;
                string day = "";
                // With no equipment, no value span is added, so the equipment label stands alone.
                if (exercise != null && exercise.Equipments?.Count > 0)
                {
                    // A comma goes before every name but the first, so Bench then Barbell gives
                    // "Bench,Barbell" with no space.
                    foreach (Equipment item in exercise.Equipments)
                    {
                        if (count == 0)
                            day += item.name;
                        else
                            day += "," + item.name;

                        count++;
                    }

                    formattedString.Spans.Add(new Span
                    {
                        Text = day,
                        ForegroundColor = Color.Gray,
                        FontSize = fontSizeItem
                    });

                }


            }
            catch (Exception e)
            {
                formattedString.Spans.Add(new Span
                {
                    Text = "n/a",
                    ForegroundColor = Color.Gray,
                    FontSize = fontSizeItem
                });

                // Unlike the first catch, this report includes the failing value.
                ExceptionComponent.Report(e, nameof(value), value);
            }

            return formattedString;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

}
