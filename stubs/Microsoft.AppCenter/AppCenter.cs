// Stand-in for Microsoft.AppCenter: Start accepts the call; analytics events and tracked errors are written as one line to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// This stub configures and starts nothing, unlike the real SDK.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine(($"[AppCenter] event {name}"
                + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")))).ReplaceLineEndings(" "));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) =>
            Console.Error.WriteLine(($"[AppCenter] error {exception.GetType().FullName}: {exception.Message}"
                + string.Concat((attachments ?? Array.Empty<ErrorAttachmentLog>()).Select(a => $" [{a.Text}]"))).ReplaceLineEndings(" "));
    }

    public class ErrorAttachmentLog
    {
        internal string Text { get; private init; }

        /// <summary>
        /// This stub drops the file name, which the real attachment carries.
        /// </summary>
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text };
    }
}
