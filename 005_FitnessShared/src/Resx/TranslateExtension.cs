/*
 * XAML markup extension that turns a resource key into localized text from the AppRes resources.
 * The constructor settles the culture once per instance, taking it from stored preferences or,
 * when none are stored on iOS or Android, from the device, and then saves that choice back into
 * Settings. ProvideValue then looks up Text in that culture and can change its case.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Fitness.Shared.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Fitness.Shared.Resx
{
    /// <summary>
    /// Lets XAML pass the key as the extension's positional content instead of writing Text=.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "Fitness.Shared.Resx.AppRes";

        public TranslateExtension()
        {
            if (string.IsNullOrWhiteSpace(Settings.PreferredLanguageCode))
            {
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                    // Replaces the device culture just read with its mapped substitute, which is
                    // then saved as the preference, so later instances take the stored branch.
                    ci = MapCultures();

                    Settings.CurrentCultureInfo = ci;
                    Settings.PreferredLanguageCode = ci.TwoLetterISOLanguageName;
                    Settings.PreferredLanguageName = ci.Name;
                }
            }
            else
            {
                string PreferredLanguageCode = Settings.PreferredLanguageName;

                ci = new CultureInfo(PreferredLanguageCode);
                if (ci != null)
                {
                    Settings.CurrentCultureInfo = ci;
                }
            }
        }

        public string Text { get; set; }
        public bool? IsUpper { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key yields an empty string. When ci stays null (no stored code on other
            // platforms), ResourceManager uses the current UI culture.
            if (Text == null)
                return "";

            var translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }

            // Null leaves the case unchanged, true upper-cases and false lower-cases, both by the
            // current culture's casing rules.
            if (IsUpper != null)
            {
                if (IsUpper == true)
                {
                    translation = translation.ToUpper();
                }
                else
                {
                    translation = translation.ToLower();
                }
            }

            return translation;
        }

        CultureInfo MapCultures()
        {
            // Redirects "uk" and "be" to "ru" and "az" to "tr", and keeps any other culture. For
            // example, a uk-UA device gets the Russian text.
            switch (ci.TwoLetterISOLanguageName)
            {
                case "uk": // ukrainian
                case "be": // belorussian
                    return new CultureInfo("ru");
                case "az":
                    return new CultureInfo("tr");
                default:
                    return ci;
            }
        }
    }
}
