/*
 * Maps a language code to the embedded flag image that the language picker binds to, one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fitness.Shared.Convertors
{
    /// <summary>
    /// The flag of a language code, as the language picker shows it; no flag for other codes.
    /// </summary>
    public class FlagConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string country;
            // Lowering makes the match case-insensitive; a null or non-string value falls to the
            // default and shows no flag.
            switch ((value as string)?.ToLower())
            {
                case "en": country = "UK"; break;
                case "es": country = "ES"; break;
                case "de": country = "DE"; break;
                // Portuguese shows Brazil's flag and English the UK's, so the file is named by
                // country code, not language code.
                case "pt": country = "BR"; break;
                case "ru": country = "RU"; break;
                case "tr": country = "TR"; break;
                default: return null;
            }
            return $"resource://ixvaTec.Images.Flags.flag_{country}.svg";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
