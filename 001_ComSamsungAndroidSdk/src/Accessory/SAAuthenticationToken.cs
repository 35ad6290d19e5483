/*
 * Binds the Java SAAuthenticationToken class to C#. Reading AuthenticationType or calling GetKey
 * forwards to the Java virtual method through the static _members table, keyed by a
 * "name.(signature)" string. Each paired static n_ method handles the opposite direction: Java
 * calls it through a delegate that a Get…Handler method builds once and caches in a static field.
 * The n_ method then runs the managed member, so an override in a managed subclass is what Java
 * sees. The handler names in the Register attributes are how the runtime finds these delegates.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Samsung.Android.Sdk.Accessory {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SAAuthenticationToken']"
	[global::Android.Runtime.Register ("com/samsung/android/sdk/accessory/SAAuthenticationToken", DoNotGenerateAcw=true)]
	public class SAAuthenticationToken : global::Java.Lang.Object {
		/// <summary>
		/// Raw JNI handle of the Java class, read from the same peer table that the instance calls
		/// use.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// One table per bound type; every instance call below looks its Java method up here by
		/// name and JNI signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/samsung/android/sdk/accessory/SAAuthenticationToken", typeof (SAAuthenticationToken));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Gives the base class the Java class handle and, below, the managed type this binding
		/// stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes over the given
		/// reference.
		/// </summary>
		protected SAAuthenticationToken (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_getAuthenticationType;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate on the first request and returns the cached one afterwards.
		/// </summary>
		static Delegate GetGetAuthenticationTypeHandler ()
		{
			if (cb_getAuthenticationType == null)
				cb_getAuthenticationType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAuthenticationType);
			return cb_getAuthenticationType;
		}

		/// <summary>
		/// Finds the managed peer for the Java "this" without taking over its reference, then reads
		/// the virtual property.
		/// </summary>
		static int n_GetAuthenticationType (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAAuthenticationToken> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.AuthenticationType;
		}
#pragma warning restore 0169

		public virtual int AuthenticationType {
			[global::Android.Runtime.Register ("getAuthenticationType", "()I", "GetGetAuthenticationTypeHandler")]
			get {
				// "()I" is the JNI signature for a method with no arguments that returns int.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getAuthenticationType.()I", this, null);
			}
		}

		static Delegate? cb_getKey;
#pragma warning disable 0169
		static Delegate GetGetKeyHandler ()
		{
			if (cb_getKey == null)
				cb_getKey = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetKey);
			return cb_getKey;
		}

		/// <summary>
		/// Callback for Java's getKey that copies the managed byte array into a new Java array and
		/// returns its handle.
		/// </summary>
		static IntPtr n_GetKey (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAAuthenticationToken> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewArray (__this.GetKey ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SAAuthenticationToken']/method[@name='getKey' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getKey", "()[B", "GetGetKeyHandler")]
		public virtual byte[] GetKey ()
		{
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getKey.()[B", this, null);
			// "()[B" returns a Java byte array; TransferLocalRef lets the wrapper release the
			// local reference after its contents are copied into a managed byte[].
			return (byte[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (byte));
		}

	}
}
