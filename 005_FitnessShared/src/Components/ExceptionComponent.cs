/*
 * Reports handled exceptions to App Center Crashes with a text attachment that describes the call
 * site. Each Report overload builds this text from the severity and from the caller member, file
 * and line that the compiler attributes fill in. It adds extra data serialised with JsonComponent
 * and a list of in-app stack frames from GetCallingMethod, then passes the text to SendException.
 * The non-generic overloads forward to Report<object>. SendApiException wraps API error details in
 * an Error object and reports it under a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Fitness.Shared.Database.Akavache;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace Fitness.Shared.Components
{
    public static class ExceptionComponent
    {

        /// <summary>
        /// Extension form that takes a dictionary; after the call-site fields, each entry is
        /// written as "key : serialised value / ".
        /// </summary>
        public static void Report<T>(this Exception ex, Dictionary<string, T> extraInfo, Severity severity = Severity.Error, [CallerMemberName] string memberName = "",
                                              [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            string attachedText = $"{severity} / Method : {memberName} / ";
            attachedText += $"File Name : {sourceFilePath} / ";
            attachedText += $"Line Number : {sourceLineNumber} / ";
            // A null or empty dictionary adds nothing beyond the call-site fields.
            if (extraInfo?.Count > 0)
            {
                string str = null;
                foreach (var info in extraInfo)
                {
                    if (info.Value != null)
                    {
                        str = JsonComponent.SerializeObject<T>(info.Value);
                    }

                    attachedText += $"{info.Key} : {str} / ";
                }
            }

            attachedText += GetCallingMethod();




            SendException(ex, attachedText);


        }



        public static void Report<T>(this Exception ex, string name = null, T obj = default, Severity severity = Severity.Error, [CallerMemberName] string memberName = "",
                                               [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            string str = null;
            // A null object leaves the text ending in "name: " with nothing after it.
            if (obj != null)
            {
                str = JsonComponent.SerializeObject<T>(obj);
            }

            string attachedText = $"{severity} / Method : {memberName} / ";
            attachedText += $"File Name : {sourceFilePath} / ";
            attachedText += $"Line Number : {sourceLineNumber} / {name}: {str}";

            attachedText += GetCallingMethod();


            SendException(ex, attachedText);
        }

        /// <summary>
        /// For calls whose object gives no type to infer, such as none at all or a null.
        /// </summary>
        public static void Report(this Exception ex, string paramName = null, object param = null, Severity severity = Severity.Error, [CallerMemberName] string memberName = "",
                                               [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Report<object>(ex, paramName, param, severity, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// For calls that pass only the object, e.g. ex.Report(new { WorkoutLog }).
        /// </summary>
        public static void Report(this Exception ex, object obj, Severity severity = Severity.Error, [CallerMemberName] string memberName = "",
                                               [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Report<object>(ex, null, obj, severity, memberName, sourceFilePath, sourceLineNumber);
        }


        public static bool SendApiException(string ex, string properties, bool isHandled = true)
        {
            // Each call gets a new GUID key and records the app version, the platform with its OS
            // version, and the manufacturer with the model; the method returns true in every case.
            Guid key = Guid.NewGuid();
            Error err = new Error { key = key.ToString(), Properties = properties, Stacktrace = ex, IsHandled = isHandled, Version = AppInfo.VersionString, OS = DeviceInfo.Platform.ToString() + "-" + DeviceInfo.VersionString, DeviceType = DeviceInfo.Manufacturer + "-" + DeviceInfo.Model };
            // The new Exception serves only as a carrier, so the Error object travels in the
            // attachment under the name ApiException.
            Report(new Exception(), "ApiException", err);
            return true;
        }


        static void SendException(Exception ex, string attachedText = null)
        {
            // A null exception is replaced by a KeyNotFoundException, so TrackError always
            // receives one.
            if (ex == null)
            {
                ex = new System.Collections.Generic.KeyNotFoundException();
            }

            ErrorAttachmentLog[] attachments = null;
            if (attachedText != null)
            {
                attachments = new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(attachedText, null)
                };
            }

            // No properties dictionary is passed, so all context travels in the text attachment.
            Crashes.TrackError(ex, null, attachments);

        }


        static string GetCallingMethod()
        {
            string attachedText = "Caller Methods:" + Environment.NewLine;

            try
            {
                // Keeps only frames whose declaring type's namespace contains either string. Where
                // is lazy, so a frame with a null namespace or type throws inside Aggregate; that
                // exception is swallowed and only the header is returned.
                var frames = new StackTrace().GetFrames().Where(f => (f.GetMethod().DeclaringType.Namespace.Contains("Fitness.Shared") || f.GetMethod().DeclaringType.Namespace.Contains("ixvaTec")));
                int counter = 1;
                // Each kept frame adds a numbered line, counting from 1, with the declaring type's
                // full name rather than the method name.
                attachedText = frames.Aggregate(attachedText, (current, frame) => current + $"{counter++}-" + frame?.GetMethod().DeclaringType?.FullName + Environment.NewLine);
            }
            catch (Exception)
            {

            }


            return attachedText;
        }

    }
}
