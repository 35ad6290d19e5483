/*
 * Picks an exercise thumbnail path from a list of ExerciseImage entries, through a static method
 * that other code can call without a binding. The first image is used unless the parameter is "1"
 * and a second image exists. Names starting with "http" are returned as they are, and other names
 * get the embedded-resource prefix. Null, empty or wrong-type input, or any exception, yields the
 * shared dumbbell icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Components;
using Xamarin.Forms;

namespace ixvaTec.Convertors
{
    public class thumbnailConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetImagePath(value, parameter);

        }
        public static string GetImagePath(object value, object parameter)
        {

            string localPath = "resource://ixvaTec.Images.Exercises.";
            string GetImageurl(string localPath, string image)
            {
                return image.StartsWith("http") ? image : localPath + image;
            }

            try
            {
                if (value == null)
                    return "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";

                // A value that is not a List<ExerciseImage> throws InvalidCastException here,
                // which the catch reports before falling back to the icon.
                List<ExerciseImage> image = (List<ExerciseImage>)value;
                if (image?.Count > 0)
                {
                    string imagePath = GetImageurl(localPath, image[0].image);
                    // For a non-string parameter, "parameter as string" is null, so TryParse fails
                    // and the first image is kept.
                    if (parameter != null && int.TryParse(parameter as string, out int imageIndex) && imageIndex == 1 && image.Count > 1)
                    {
                        imagePath = GetImageurl(localPath, image[1].image);
                    }

                    return imagePath;
                }
                else
                {
                    return "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
                }

            }
            catch (Exception e)
            {
                ExceptionComponent.Report(e, nameof(value), value);
                return "resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion only works one way; binding back throws.
            throw new NotSupportedException();
        }
    }
}
