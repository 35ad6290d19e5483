/*
 * Holds app-wide settings. Most values are read and written straight through Xamarin.Essentials
 * Preferences under constant keys, so they persist across launches, while IsXbox, IsAmazonApp,
 * IsLoggedIn and a few others live only in memory. CurrentCultureInfo lazily resolves the UI
 * culture from the device and the stored preferred language, then pushes it into AppRes and the
 * platform localizer. GetLocale builds on that culture to pick a text-to-speech locale. The file
 * also has the store lookup, an ISO-8601 week helper, a connectivity check and two containers for
 * grouped workout mappings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Models;
using Fitness.Shared.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Fitness.Shared.Helpers
{
    public static class Settings
    {
        private static CultureInfo currentCultureInfo;

        public static bool IsXbox { get; set; }
        public static bool IsAmazonApp { get; set; }
        /// <summary>
        /// Recomputed on every read, so a later change to IsAmazonApp shows up immediately.
        /// </summary>
        public static Store CurrentStore
        {
            get
            {
                return GetCurrentStore();
            }
        }

        private static Store GetCurrentStore()
        {
            Store store;
            switch (Device.RuntimePlatform)
            {
                // Android splits into Amazon and Google by the in-memory IsAmazonApp flag, which
                // has to be set before this is read. Platforms not listed fall back to Google.
                case Device.Android:
                    if (IsAmazonApp) store = Store.Amazon;
                    else store = Store.Google;
                    break;
                case Device.iOS:
                    store = Store.Ios;
                    break;
                case Device.UWP:
                    store = Store.Uwp;
                    break;
                default:
                    store = Store.Google;
                    break;
            }
            return store;
        }

        public static CultureInfo DeviceCulture { get; set; }
        public static CultureInfo CurrentCultureInfo
        {
            get
            {
                // On the first read only, the device culture comes from ILocalize on Android and
                // iOS, or from CultureInfo.CurrentCulture elsewhere, and is remembered as
                // DeviceCulture.
                if (currentCultureInfo == null)
                {
                    if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                    {
                        currentCultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                    }
                    else
                    {
                        currentCultureInfo = CultureInfo.CurrentCulture;
                    }

                    DeviceCulture = currentCultureInfo;

                    // With no stored language, the device culture is saved as the preference.
                    // Otherwise the stored culture name replaces the device culture, using the
                    // device name when only the code was stored.
                    if (string.IsNullOrWhiteSpace(PreferredLanguageCode))
                    {
                        PreferredLanguageCode = currentCultureInfo?.TwoLetterISOLanguageName;
                        PreferredLanguageName = currentCultureInfo?.Name;
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(PreferredLanguageName))
                        {
                            PreferredLanguageName = DeviceCulture.Name;
                        }
                        currentCultureInfo = new CultureInfo(PreferredLanguageName);
                    }
                }

                // Runs on every read, not just the first, so each access applies the culture again
                // to the platform locale and to AppRes.Culture.
                if (currentCultureInfo != null)
                {
                    //WPF doesnt have dependecy service avaliable
                    if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<ILocalize>().SetLocale(currentCultureInfo);
                    }
                }
                AppRes.Culture = currentCultureInfo;
                return currentCultureInfo;
            }
            set
            {
                // Only stores the value, which reaches AppRes and the platform locale at the next
                // get. Assigning null makes the next get resolve the culture from the device and
                // preferences again.
                currentCultureInfo = value;
            }
        }

        public static Locale CurrentLocale { get; set; }
        public static async Task GetLocale()
        {
            try
            {
                // Returns early once a locale with a language has been found, so GetLocalesAsync
                // is queried only until a match succeeds.
                if (CurrentLocale?.Language != null) return;

                var allLocales = await TextToSpeech.GetLocalesAsync();
                // The exact pass looks for a TTS locale whose Language equals the culture's full
                // name, its three-letter code or its two-letter code.
                CurrentLocale = allLocales.FirstOrDefault(l => l.Language.Equals(CurrentCultureInfo.Name) || l.Language.Equals(CurrentCultureInfo.ThreeLetterISOLanguageName) || l.Language.Equals(CurrentCultureInfo.TwoLetterISOLanguageName));
                if (CurrentLocale == null && allLocales.Count() > 0)
                {
                    // In the fallback pass, a tagged language such as "es-US" is matched by its
                    // prefix and the loop keeps going, so the last matching tagged locale wins,
                    // while a matching plain code returns at once. For example, culture es-MX with
                    // locales es-ES and es-US finds no exact match and ends on es-US.
                    foreach (var item in allLocales)
                    {
                        if (item.Language.Contains("-")) // es-us
                        {
                            var languageArray = item.Language.Split('-');
                            if (languageArray != null && languageArray.Count() > 0)
                            {
                                if (languageArray[0] == CurrentCultureInfo.TwoLetterISOLanguageName || languageArray[0] == currentCultureInfo.ThreeLetterISOLanguageName)
                                {
                                    CurrentLocale = item;
                                }
                                continue;
                            }
                            return;
                        }
                        // english, portugues, etc
                        if (item.Language == CurrentCultureInfo.TwoLetterISOLanguageName || item.Language == currentCultureInfo.ThreeLetterISOLanguageName)
                        {
                            CurrentLocale = item;
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported along with whatever locale was chosen so far, and
                // CurrentLocale can stay null.
                ExceptionComponent.Report(e, nameof(CurrentLocale), CurrentLocale);
            }
        }

        /// <summary>
        /// Defaults to an empty string. Both language properties are tested with
        /// IsNullOrWhiteSpace, so empty and missing mean the same thing.
        /// </summary>
        public static string PreferredLanguageCode
        {
            get => Preferences.Get("Preferredlanguage_key", string.Empty);
            set => Preferences.Set("Preferredlanguage_key", value);
        }

        public static string PreferredLanguageName
        {
            get => Preferences.Get("PreferredlanguageName_key", null);
            set => Preferences.Set("PreferredlanguageName_key", value);
        }

        public static string LatestAppVersion
        {
            get => Preferences.Get("LatestAppVersiond_key", null);
            set => Preferences.Set("LatestAppVersiond_key", value);
        }

        public static string PreferredColor
        {
            get => Preferences.Get("PreferredColor_key", "#2196F3");
            set => Preferences.Set("PreferredColor_key", value);
        }

        public static bool IsFreeVersion
        {
            get => Preferences.Get("IsFreeVersion_key", true);
            set => Preferences.Set("IsFreeVersion_key", value);
        }
        public static bool IsSubscribed
        {
            get => Preferences.Get("IsSubscribed_key", false);
            set => Preferences.Set("IsSubscribed_key", value);
        }

        public static int GetIso8601WeekOfYear(DateTimeOffset time)
        {
            // Seriously cheat.  If its Monday, Tuesday or Wednesday, then it'll 
            // be the same week# as whatever Thursday, Friday or Saturday are,
            // and we always get those right
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time.DateTime);
            // Moving Monday through Wednesday forward three days lands on the Thursday of the same
            // ISO week. That covers the year-end case where the calendar alone would report week
            // 53 although ISO already counts week 1. time.DateTime is the offset's own clock time,
            // not UTC.
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            // Return the week of our adjusted day
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time.DateTime, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static bool IsLoggedIn { get; set; }

        public static string LoginAccessToken
        {
            get => Preferences.Get("token_key", string.Empty);
            set => Preferences.Set("token_key", value);
        }

        public static string UserAuthId
        {
            get => Preferences.Get("userAuthId_key", string.Empty);
            set => Preferences.Set("userAuthId_key", value);
        }

        public static DateTime IaplastVerification
        {
            // The fallback is computed on each read, so until a value is saved this returns a
            // moment one day before the current UTC time.
            get => Preferences.Get("iapLastVerification_key", DateTime.UtcNow.AddDays(-1));
            set => Preferences.Set("iapLastVerification_key", value);
        }

        public static bool IsOnline()
        {
            try
            {
                // Only full internet access counts. Local or constrained access, and any exception
                // from the check, give false.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    return true;
            }
            catch { }
            return false;
        }

        public static bool IsFirstUse
        {
            get => Xamarin.Essentials.Preferences.Get("IsFirstUse", true);
            set => Xamarin.Essentials.Preferences.Set("IsFirstUse", value);
        }

        public static bool IsPermissionNotifyRequested
        {
            get => Xamarin.Essentials.Preferences.Get("IsPermissionNotifyRequested", true);
            set => Xamarin.Essentials.Preferences.Set("IsPermissionNotifyRequested", value);
        }
    }

    /// <summary>
    /// Holds workout exercise mappings under one display order, together with set and rep counts.
    /// The class below has the same shape but holds Akavache log mappings instead of Database.Model
    /// ones.
    /// </summary>
    public class WorkoutExercisesGrouped
    {
        public int DisplayOrder { get; set; }
        public int SetCount { get; set; }
        public int RepsCount { get; set; }
        public List<Database.Model.WorkoutExerciseMapping> WorkoutExerciseMappings { get; set; }
    }

    public class WorkoutLogExercisesGrouped
    {
        public int DisplayOrder { get; set; }
        public int SetCount { get; set; }
        public int RepsCount { get; set; }
        public List<Database.Akavache.WorkoutLogExerciseMapping> WorkoutExerciseMappings { get; set; }
    }
}
