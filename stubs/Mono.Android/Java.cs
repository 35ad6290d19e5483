// Stand-in for Android (Mono.Android) Java.Lang and Java.IO: Java objects as plain managed objects with a handle,
// and Java file I/O written through to the real file system with System.IO.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable
    {
        public Object() => Handle = JNIEnv.NewHandle();

        public Object(IntPtr handle, JniHandleOwnership transfer) => Handle = handle;

        public IntPtr Handle { get; private set; }

        public virtual JniPeerMembers JniPeerMembers => null;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => typeof(Object);

        public Class Class => Class.FromType(GetType());

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            JNIEnv.Bind(value, this);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject =>
            GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject =>
            JNIEnv.Lookup(handle) as T;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing here; in Mono.Android, disposing releases the Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        /// <summary>
        /// Ignores the type and gives a new, empty Class on every call, unlike Mono.Android, which
        /// gives the Java class bound to that type.
        /// </summary>
        public static Class FromType(Type type) => new Class();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname) => path = pathname;

        public File(File parent, string child) => path = Path.Combine(parent.path, child);

        public string AbsolutePath => Path.GetFullPath(path);

        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);

        /// <summary>
        /// True whenever the path exists; read permission is never checked.
        /// </summary>
        public bool CanRead() => Exists();

        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(Path.GetDirectoryName(AbsolutePath)))
                return false;
            Directory.CreateDirectory(path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            else if (Directory.Exists(path) && Directory.GetFileSystemEntries(path).Length == 0)
                Directory.Delete(path);
            else
                return false;
            return true;
        }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract Task WriteAsync(byte[] buffer);
        public abstract void Flush();
        public abstract void Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }

    public class FileOutputStream : OutputStream
    {
        readonly FileStream stream;

        public FileOutputStream(File file) => stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write);

        public override Task WriteAsync(byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);
        public override void Flush() => stream.Flush();
        public override void Close() => stream.Dispose();
    }

    public abstract class Writer : Java.Lang.Object
    {
        public abstract void Write(string str);
        public abstract void Flush();
        public abstract void Close();

        public Writer Append(string csq)
        {
            Write(csq);
            return this;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }

    public class FileWriter : Writer
    {
        readonly StreamWriter writer;

        public FileWriter(File file, bool append) => writer = new StreamWriter(file.AbsolutePath, append);

        public override void Write(string str) => writer.Write(str);
        public override void Flush() => writer.Flush();
        public override void Close() => writer.Dispose();
    }

    public class BufferedWriter : Writer
    {
        readonly Writer writer;

        public BufferedWriter(Writer @out) => writer = @out;

        public void NewLine() => Write("\n");

        public override void Write(string str) => writer.Write(str);
        public override void Flush() => writer.Flush();
        public override void Close() => writer.Close();
    }
}
