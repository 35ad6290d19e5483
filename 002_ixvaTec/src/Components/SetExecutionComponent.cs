/*
 * Gives audio and vibration cues while sets are performed: spoken rest-finished messages, text to
 * speech at the user's volume and locale, and timed vibration. A static CancellationTokenSource
 * and the IsReading flag are shared so that only one utterance runs at a time. Calling
 * TextToSpeech while speech is running stops it rather than queueing the new text. Every cue reads
 * the stored user preferences in AkavacheDB.UserPreferences.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ixvaTec.Database.Azure;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;

namespace ixvaTec.Components
{
    public class SetExecutionComponent
    {
        /// <summary>
        /// Holds the token source for the utterance in progress. Each TextToSpeech call replaces
        /// it, and StopSpeech uses it to cancel.
        /// </summary>
        static CancellationTokenSource cts;
        /// <summary>
        /// ts is the elapsed rest time and resTime the rest length in seconds. Each spoken cue
        /// fires only inside a one-second window, so a caller ticking about once a second hears it
        /// once. With resTime 60, the first message plays when ts is between 60 and 61 s, and the
        /// second between 120 and 121 s.
        /// </summary>
        public static async Task OverRestNotificationForNonPlayingRest(TimeSpan ts, bool isPlaying, int resTime, bool isPause = true)
        {
            if (!isPlaying)
            {
                if (AkavacheDB.UserPreferences.IsSpeechEnabled && isPause)
                {
                    if (ts.TotalSeconds > resTime && ts.TotalSeconds < (resTime + 1))
                    {
                        await TextToSpeech(AppRes.RestFinishedNotify1);
                    }
                    if (ts.TotalSeconds > (resTime + 60) && ts.TotalSeconds < (resTime + 61))
                    {
                        await TextToSpeech(AppRes.RestFinishedNotify2);
                    }
                }
                // Vibration happens on every call while not playing, whatever the speech setting
                // or time window.
                Vibrate(2);
            }
        }

        /// <summary>
        /// True while SpeakAsync is being awaited. It blocks overlapping speech and tells
        /// StopSpeech that there is something to cancel.
        /// </summary>
        private static bool IsReading { get; set; }

        public static async Task TextToSpeech(string textToSpeech)
        {
            if (!IsReading)
            {
                try
                {
                    var options = new SpeechOptions 
                    {
                        Volume = (float?)AkavacheDB.UserPreferences.SpeechVolume,
                    };
                    // A locale is set only when the app culture differs from the device culture
                    // and CurrentLocale is available. Otherwise the platform's default voice is
                    // used.
                    if (!Settings.DeviceCulture.Equals(Settings.CurrentCultureInfo) && Settings.CurrentLocale != null)
                        options.Locale = Settings.CurrentLocale;

                    // The flag is set before speaking and cleared in finally, so a cancellation or
                    // error still resets it.
                    IsReading = true;
                    using (cts = new CancellationTokenSource())
                    {
                        var ttsCancellationToken = cts.Token;
                        await Xamarin.Essentials.TextToSpeech.SpeakAsync(textToSpeech, options, ttsCancellationToken);
                    }
                }
                catch (ObjectDisposedException) { return; }
                catch (TaskCanceledException) { return; }
                catch (OperationCanceledException) { return; }
                catch (Exception ex)
                {
                    // Only unexpected errors are reported, with the current locale attached.
                    // Disposal and cancellation exceptions, which stopping speech can cause, end
                    // quietly above.
                    ExceptionComponent.Report<object>(ex, nameof(Settings.CurrentLocale), Settings.CurrentLocale);
                }
                finally
                {
                    IsReading = false;
                }
            }
            else
            {
                // A call made while speech is running acts as a toggle: it stops the current
                // speech and does not speak the new text.
                StopSpeech();
            }            
        }

        public static void StopSpeech()
        {
            if (IsReading)
            {
                if (cts == null) return;
                if (cts.Token.CanBeCanceled)
                {
                    // Cancelling makes the pending SpeakAsync throw a cancellation exception.
                    // TextToSpeech catches it, and its finally block clears IsReading.
                    cts.Cancel();
                    cts.Dispose();
                }
            }
        }

        public static void Vibrate(int sec)
        {
            // Skipped on UWP. It also does nothing when preferences are null or vibration is
            // turned off.
            if (Device.RuntimePlatform != Device.UWP)
            {
                var vibrateIsEnabled = AkavacheDB.UserPreferences?.IsVibrateEnabled ?? false;
                if (vibrateIsEnabled)
                {
                    try
                    {
                        // sec is the length in seconds, so Vibrate(2) buzzes for two seconds.
                        // Devices without a vibrator throw FeatureNotSupportedException, which is
                        // ignored below.
                        Vibration.Vibrate(TimeSpan.FromSeconds(sec));
                    }
                    catch (FeatureNotSupportedException)
                    {
                        // Feature not supported on device
                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report(ex, "vibration failed", Device.RuntimePlatform.ToString());
                    }
                }
            }
        }
    }
}
