/*
 * Reads and writes app files on Android for shared code and is registered with the Xamarin.Forms
 * dependency service. Each Save and Read call gets the same folder from GetFullPath, creates it if
 * it is missing, and works on one file by name inside it. The stream Save writes raw bytes and can
 * open the result in an app the user picks, through a FileProvider URI. The string Save either
 * replaces the file or appends a new line, and Read returns the whole text or null. Failures are
 * reported through ExceptionComponent and turned into false or null instead of being thrown.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Net;
using AndroidX.Core.Content;
using Fitness.Shared.Helpers.File;
using Java.IO;
using System;
using System.IO;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Xamarin.Essentials;
using static Android.Content.Context;
using Android.Webkit;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(ixvaTec.Droid.Shared.FileImpl))]

namespace ixvaTec.Droid.Shared
{
    public class FileImpl : Activity, IFile
    {
        private Android.Content.Context CurrentContext => Platform.CurrentActivity ?? Platform.AppContext;

        /// <summary>
        /// Builds a view intent for a PDF but does not start it, so the caller decides when to
        /// launch it; ClearTop is the only flag set.
        /// </summary>
        public Intent DisplayPDF(Java.IO.File file)
        {
            Intent intent = new Intent(Intent.ActionView);
            Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
            intent.SetDataAndType(uri, "application/pdf");
            intent.SetFlags(ActivityFlags.ClearTop);
            return intent;
        }

        public async Task<bool> Save(string filename, MemoryStream stream, bool displayFile = true, bool overwrite = true, Language lang = null)
        {
            string directoryPath = GetFullPath();

            using (Java.IO.File myDir = new Java.IO.File(directoryPath))
            {
                // Mkdir creates only the last folder level, so the base path must already exist;
                // its result is not checked, and a folder that already exists is fine.
                myDir.Mkdir();
                Java.IO.File file = new Java.IO.File(myDir, filename);

                // With overwrite off, the existing file is kept, but FileOutputStream opens it
                // from the start, so its bytes are replaced rather than appended.
                if (overwrite && file.Exists())
                {
                    file.Delete();
                }

                try
                {
                    using (FileOutputStream outs = new FileOutputStream(file))
                    {
                        await outs.WriteAsync(stream.ToArray());
                        outs.Flush();
                        outs.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A failed write returns false before any viewer is opened.
                    ExceptionComponent.Report<string>(ex);
                    return false;
                }

                if (displayFile && file.Exists())
                {
                    // Other apps reach the file through a content URI from the FileProvider
                    // registered under this authority, and GrantReadUriPermission lets the chosen
                    // app read it. The MIME type comes from the file extension, for example
                    // report.pdf gives application/pdf.
                    Android.Net.Uri uri = FileProvider.GetUriForFile(CurrentContext, "ixvatec.ixvatec.provider", file);

                    var filetypes = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
                    var mimeTypes = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(filetypes);

                    var intent = new Intent(Intent.ActionView);
                    intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                    intent.SetDataAndType(uri, mimeTypes);
                    CurrentContext.StartActivity(Intent.CreateChooser(intent, "Choose App"));
                }
            }

            return await Task.FromResult(true);
        }


        public async Task<bool> Save(string filename, string data, bool overwrite = true)
        {
            string directoryPath = GetFullPath();

            using (Java.IO.File myDir = new Java.IO.File(directoryPath))
            {
                myDir.Mkdir();
                Java.IO.File file = new Java.IO.File(myDir, filename);

                if (overwrite && file.Exists())
                {
                    file.Delete();
                }

                try
                {
                    // The second FileWriter argument is the append flag: overwrite true writes a
                    // fresh file, and false adds to any existing content.
                    using (BufferedWriter bw = new BufferedWriter(new FileWriter(file, !overwrite)))
                    {
                        if (overwrite)
                        {
                            bw.Write(data);
                        }
                        else
                        {
                            // Each appended call starts with a line break, so its data goes on its
                            // own line; if the file did not exist yet, its content begins with an
                            // empty line.
                            bw.NewLine();
                            bw.Append(data);
                        }
                        bw.Flush();
                        bw.Close();
                    }
                }
                catch (Exception ex) 
                {
                    ExceptionComponent.Report<string>(ex);
                    return await Task.FromResult(false);
                }
            }
            return await Task.FromResult(true);
        }

        public async Task<string> Read(string filename)
        {
            string directoryPath = GetFullPath();
            string result = null;

            try
            {
                using (Java.IO.File myDir = new Java.IO.File(directoryPath))
                {
                    myDir.Mkdir();
                    Java.IO.File file = new Java.IO.File(myDir, filename);
                    // A missing or unreadable file leaves result null, and so does any exception.
                    if (file.CanRead())
                    {
                        result = System.IO.File.ReadAllText(System.IO.Path.Combine(directoryPath, filename));
                    }
                }
            }
            catch (Exception ex) { ExceptionComponent.Report<string>(ex); }

            return await Task.FromResult(result);
        }

        private string GetFullPath()
        {
            string folderPath = null;
            // On emulated external storage the app-specific external files folder is used;
            // otherwise the base is the .NET application data folder.
            if (Android.OS.Environment.IsExternalStorageEmulated)
            {
                folderPath = CurrentContext.GetExternalFilesDir(null).AbsolutePath;
            }
            else
            {
                folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
            // Every file lives in the "ixvaTec" subfolder under the chosen base path.
            return folderPath + "/ixvaTec";
        }
    }
}
