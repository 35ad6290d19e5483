// Stand-in for Android (Mono.Android) Android.Runtime and Java.Interop: the binding attributes, and a small JNI in
// managed code: handles for strings, arrays and peers, and Java method calls that go to the bound library's stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Java.Interop;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
        public RegisterAttribute(string name, string signature, string connector) { }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    // Names the app's Resource class; the phone finds the app's assembly by it.
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty here; Mono.Android updates the ids of library resources.
        /// </summary>
        public static void UpdateIdValues() { }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Gives the delegate back unchanged; Mono.Android wraps it so that exceptions are
        /// marshalled across the JNI boundary.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain managed cast that throws InvalidCastException when the object is not a TResult;
        /// Mono.Android's JavaCast can make a new peer of the target type for the same Java object.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }

    public static class JNIEnv
    {
        static long lastHandle;
        static readonly ConcurrentDictionary<IntPtr, object> refs = new ConcurrentDictionary<IntPtr, object>();

        internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref lastHandle);

        internal static IntPtr LocalRef(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            var handle = value is IJavaObject peer && peer.Handle != IntPtr.Zero ? peer.Handle : NewHandle();
            refs[handle] = value;
            return handle;
        }

        internal static void Bind(IntPtr handle, object peer) => refs[handle] = peer;

        internal static object Lookup(IntPtr handle) => handle == IntPtr.Zero ? null : refs.GetValueOrDefault(handle);

        static object Take(IntPtr handle, JniHandleOwnership transfer)
        {
            var value = Lookup(handle);
            if (transfer == JniHandleOwnership.TransferLocalRef)
                DeleteLocalRef(handle);
            return value;
        }

        public static IntPtr NewArray(byte[] array) => LocalRef(array?.Clone());

        public static IntPtr NewString(string text) => LocalRef(text);

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) =>
            (Array)(Take(array_ptr, transfer) as Array)?.Clone();

        public static string GetString(IntPtr value, JniHandleOwnership transfer) => Take(value, transfer) as string;

        public static void CopyArray(IntPtr src, byte[] dest)
        {
            if (Lookup(src) is byte[] array)
                Array.Copy(array, dest, Math.Min(array.Length, dest.Length));
        }

        public static void CopyArray(byte[] src, IntPtr dest)
        {
            if (Lookup(dest) is byte[] array)
                Array.Copy(src, array, Math.Min(array.Length, src.Length));
        }

        public static void DeleteLocalRef(IntPtr handle) => refs.TryRemove(handle, out _);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => LocalRef(value);
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable { }

    public class JniPeerMembers
    {
        // The Java side of bound classes, by JNI type name: what a Java method does when called on a peer.
        // The stand-in of the bound library fills it in; without an entry a call does nothing and returns a default.
        internal static readonly ConcurrentDictionary<string, Func<IJavaPeerable, string, object[], object>> JavaClasses =
            new ConcurrentDictionary<string, Func<IJavaPeerable, string, object[], object>>();

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; } = new JniType();
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticFields StaticFields { get; } = new JniStaticFields();
    }

    public sealed class JniType
    {
        /// <summary>
        /// Always the default, empty reference, not the Java class.
        /// </summary>
        public JniObjectReference PeerReference => default;
    }

    public readonly struct JniObjectReference
    {
        internal JniObjectReference(IntPtr handle) => Handle = handle;
        public IntPtr Handle { get; }
    }

    public readonly struct JniArgumentValue
    {
        internal readonly long Value;
        public JniArgumentValue(int value) => Value = value;
        public JniArgumentValue(IntPtr value) => Value = value;
    }

    // Takes the place of the JniArgumentValue* parameter of the real methods, so that the generated getters, which are
    // not unsafe, can still pass null.
    public sealed unsafe class JniArgumentValues
    {
        internal readonly JniArgumentValue* Values;
        JniArgumentValues(JniArgumentValue* values) => Values = values;
        public static implicit operator JniArgumentValues(JniArgumentValue* values) => new JniArgumentValues(values);
    }

    public sealed class JniInstanceMethods
    {
        readonly JniPeerMembers members;

        internal JniInstanceMethods(JniPeerMembers members) => this.members = members;

        /// <summary>
        /// Only hands out a new handle; no Java constructor runs, and FinishCreateInstance below
        /// does nothing.
        /// </summary>
        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValues parameters) =>
            new JniObjectReference(Android.Runtime.JNIEnv.NewHandle());

        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValues parameters) { }

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            Invoke(encodedMember, self, parameters);

        public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            Invoke(encodedMember, self, parameters);

        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            Invoke(encodedMember, self, parameters) is true;

        public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            Invoke(encodedMember, self, parameters) is int value ? value : 0;

        public long InvokeVirtualInt64Method(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            Invoke(encodedMember, self, parameters) is long value ? value : 0;

        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValues parameters) =>
            new JniObjectReference(Android.Runtime.JNIEnv.LocalRef(Invoke(encodedMember, self, parameters)));

        // encodedMember is "name.(parameters)return", e.g. "send.(I[B)V": the arguments are read by the JNI types in it.
        unsafe object Invoke(string encodedMember, IJavaPeerable self, JniArgumentValues parameters)
        {
            if (!JniPeerMembers.JavaClasses.TryGetValue(members.JniPeerTypeName, out var javaClass))
                return null;
            var dot = encodedMember.IndexOf('.');
            var args = new List<object>();
            for (int i = dot + 2; encodedMember[i] != ')'; i++)
            {
                var isArray = false;
                while (encodedMember[i] == '[') { isArray = true; i++; }
                var kind = isArray ? 'L' : encodedMember[i];
                if (encodedMember[i] == 'L')
                    i = encodedMember.IndexOf(';', i);
                var value = parameters.Values[args.Count].Value;
                args.Add(kind switch
                {
                    'I' => (int)value,
                    'J' => value,
                    'Z' => value != 0,
                    _ => Android.Runtime.JNIEnv.Lookup((IntPtr)value),
                });
            }
            return javaClass(self, encodedMember.Substring(0, dot), args.ToArray());
        }
    }

    public sealed class JniStaticFields
    {
        /// <summary>
        /// Always the default, empty reference; no static field is read.
        /// </summary>
        public JniObjectReference GetObjectValue(string encodedMember) => default;
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public string SuperArgumentsString { get; set; }
    }
}
