// Stand-in for Xamarin.Essentials TextToSpeech, Vibration, HapticFeedback and Permissions: a silent phone with no voices that grants storage access.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class TextToSpeech
    {
        public static Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult<IEnumerable<Locale>>(Array.Empty<Locale>());
        /// <summary>
        /// The options and the token are ignored, and the task completes at once. In
        /// Xamarin.Essentials it completes when the speech ends.
        /// </summary>
        public static Task SpeakAsync(string text, SpeechOptions options, CancellationToken cancelToken)
        {
            Spoken.Enqueue(text);
            return Task.CompletedTask;
        }

        // Test hook: what was spoken, in order.
        public static System.Collections.Concurrent.ConcurrentQueue<string> Spoken { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();
    }

    public class Locale
    {
        public string Language { get; }
    }

    public class SpeechOptions
    {
        public Locale Locale { get; set; }
        public float? Volume { get; set; }
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration) { }
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type) { }
    }

    public enum HapticFeedbackType { LongPress }

    public class FeatureNotSupportedException : NotSupportedException { }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
    }

    public enum PermissionStatus { Unknown, Granted }
}
