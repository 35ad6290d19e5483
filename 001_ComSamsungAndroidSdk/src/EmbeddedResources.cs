/*
 * Binds a Java accessory-socket API and an SDK interface into .NET through JNI, so managed code
 * can call Java methods and Java can call back into managed overrides. Managed-to-Java calls go
 * through the shared _members table, which finds each Java method by a "name.signature" key and
 * invokes it with a stack-allocated argument array. Java-to-managed calls enter through static
 * Get*Handler factories that build and cache one delegate each, then through n_* trampolines that
 * find the managed peer and call its member. Byte arrays are copied into fresh Java arrays before
 * a call and copied back afterwards, so edits made on either side are seen by the caller.
 * SASocketInvoker is a concrete subclass that lets a Java socket reference be wrapped even though
 * SASocket is abstract, and it forwards the abstract callbacks to the Java implementation.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Java.Interop;
using Android.Runtime;


namespace Com.Samsung.Android.Sdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.samsung.android.sdk']/interface[@name='SsdkInterface']"
	[Register ("com/samsung/android/sdk/SsdkInterface", "", "Com.Samsung.Android.Sdk.ISsdkInterfaceInvoker")]
	public interface ISsdkInterface : IJavaObject {
		/// <summary>
		/// Maps to the Java getter getVersionCode with JNI signature "()I" (no arguments, returns
		/// int); the third Register argument names the handler factory and the assembly that supply
		/// the native callback.
		/// </summary>
		System.Int32 VersionCode {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk']/interface[@name='SsdkInterface']/method[@name='getVersionCode' and count(parameter)=0]"
			[Register ("getVersionCode", "()I", "GetGetVersionCodeHandler:Com.Samsung.Android.Sdk.ISsdkInterfaceInvoker, SamsungAccessorySDKNet")]
			get;
		}
		
		/// <summary>
		/// JNI signature "()Ljava/lang/String;" means the Java getter takes no arguments and
		/// returns a java.lang.String, which is marshalled to a managed string.
		/// </summary>
		System.String VersionName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk']/interface[@name='SsdkInterface']/method[@name='getVersionName' and count(parameter)=0]"
			[Register ("getVersionName", "()Ljava/lang/String;", "GetGetVersionNameHandler:Com.Samsung.Android.Sdk.ISsdkInterfaceInvoker, SamsungAccessorySDKNet")]
			get;
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk']/interface[@name='SsdkInterface']/method[@name='initialize' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("initialize", "(Landroid/content/Context;)V", "GetInitialize_Landroid_content_Context_Handler:Com.Samsung.Android.Sdk.ISsdkInterfaceInvoker, SamsungAccessorySDKNet")]
		void Initialize (global::Android.Content.Context p0);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk']/interface[@name='SsdkInterface']/method[@name='isFeatureEnabled' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("isFeatureEnabled", "(I)Z", "GetIsFeatureEnabled_IHandler:Com.Samsung.Android.Sdk.ISsdkInterfaceInvoker, SamsungAccessorySDKNet")]
		bool IsFeatureEnabled (int p0);
		
	}
}

namespace Com.Samsung.Android.Sdk.Accessory {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']"
	[global::Android.Runtime.Register ("com/samsung/android/sdk/accessory/SASocket", DoNotGenerateAcw=true)]
	public abstract class SASocket : global::Java.Lang.Object {
		/// <summary>
		/// Asks Java for the peer agent at the other end of this socket; each read makes a fresh
		/// JNI call, and nothing is cached on the managed side.
		/// </summary>
		public virtual unsafe global::Com.Samsung.Android.Sdk.Accessory.SAPeerAgent ConnectedPeerAgent {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='getConnectedPeerAgent' and count(parameter)=0]"
			[Register ("getConnectedPeerAgent", "()Lcom/samsung/android/sdk/accessory/SAPeerAgent;", "GetGetConnectedPeerAgentHandler")]
			get {
				// The "name.signature" key is what _members uses to resolve and cache the Java
				// method ID; it must match the Java method exactly or the lookup fails at run
				// time.
				const string __id = "getConnectedPeerAgent.()Lcom/samsung/android/sdk/accessory/SAPeerAgent;";
				// The call is dispatched virtually, so an override in a Java subclass runs;
				// TransferLocalRef hands the returned local reference to GetObject, so the wrapper
				// takes it over instead of leaking it.
				return Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAgent> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, (IJavaPeerable) this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
		
		/// <summary>
		/// Reads the connection state straight from Java on every access, so the value can change
		/// between two reads.
		/// </summary>
		public virtual unsafe bool IsConnected {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='isConnected' and count(parameter)=0]"
			[Register ("isConnected", "()Z", "GetIsConnectedHandler")]
			get {
				const string __id = "isConnected.()Z";
				// The Java boolean is returned directly with no conversion step; the null argument
				// pointer matches the empty parameter list in "()Z".
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, (IJavaPeerable) this, null);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='close' and count(parameter)=0]"
		[Register ("close", "()V", "GetCloseHandler")]
		public virtual unsafe void Close ()
		{
			// Key for the no-argument, void Java close method.
			const string __id = "close.()V";
			// Forwards to Java's close; this managed method is virtual, so a managed subclass
			// override replaces it unless that override calls the base.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, (IJavaPeerable) this, null);
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onError' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int']]"
		[Register ("onError", "(ILjava/lang/String;I)V", "GetOnError_ILjava_lang_String_IHandler")]
		public abstract void OnError (int p0, string p1, int p2);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("onReceive", "(I[B)V", "GetOnReceive_IarrayBHandler")]
		public abstract void OnReceive (int p0, byte[] p1);
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='secureSend' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("secureSend", "(I[B)V", "GetSecureSend_IarrayBHandler")]
		public virtual unsafe void SecureSend (int p0, byte[] p1)
		{
			// Java signature (I[B)V: an int followed by a byte array, returning nothing; the
			// argument slots below must follow that same order.
			const string __id = "secureSend.(I[B)V";
			// Makes a Java byte[] holding a copy of p1, because Java cannot read a managed array
			// directly; the local reference is released in the finally block.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				// Two slots: slot 0 takes the int, slot 1 the Java array handle; stackalloc keeps
				// them off the managed heap for the length of the call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The copy-back and the delete run only when p1 is non-null, so a null array is
				// passed to Java with no cleanup. Otherwise any bytes Java changed are copied back
				// into p1 before the local reference is freed.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// Keeps p1 reachable until the Java call and the copy-back have finished.
				GC.KeepAlive (p1);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='send' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("send", "(I[B)V", "GetSend_IarrayBHandler")]
		public virtual unsafe void Send (int p0, byte[] p1)
		{
			// Same marshalling pattern as SecureSend, aimed at Java's send with the same (I[B)V
			// signature.
			const string __id = "send.(I[B)V";
			// The Java copy is made before the call; when p1 is null nothing is allocated or
			// cleaned up later.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Copies any Java-side changes back into p1 and then frees the local array
				// reference; both steps are skipped for a null p1.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='sendCompressed' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("sendCompressed", "(I[B)V", "GetSendCompressed_IarrayBHandler")]
		public virtual unsafe void SendCompressed (int p0, byte[] p1)
		{
			// Same marshalling pattern as Send, aimed at Java's sendCompressed method.
			const string __id = "sendCompressed.(I[B)V";
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Same copy-back and release as the other send methods, guarded on p1 being
				// non-null.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='sendUncompressed' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("sendUncompressed", "(I[B)V", "GetSendUncompressed_IarrayBHandler")]
		public virtual unsafe void SendUncompressed (int p0, byte[] p1)
		{
			// Same marshalling pattern as Send, aimed at Java's sendUncompressed method.
			const string __id = "sendUncompressed.(I[B)V";
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Same copy-back and release as the other send methods, guarded on p1 being
				// non-null.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				GC.KeepAlive (p1);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onServiceConnectionLost' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onServiceConnectionLost", "(I)V", "GetOnServiceConnectionLost_IHandler")]
		protected abstract void OnServiceConnectionLost (int p0);
		
		/// <summary>
		/// Each cb_* field caches the delegate that its Get*Handler creates on first use; because a
		/// static field holds it, the delegate is not collected while Java may still call through
		/// it.
		/// </summary>
		static Delegate cb_getConnectedPeerAgent;
		static Delegate cb_isConnected;
		static Delegate cb_close;
		static Delegate cb_onError_ILjava_lang_String_I;
		static Delegate cb_onReceive_IarrayB;
		static Delegate cb_onServiceConnectionLost_I;
		static Delegate cb_secureSend_IarrayB;
		static Delegate cb_send_IarrayB;
		static Delegate cb_sendCompressed_IarrayB;
		static Delegate cb_sendUncompressed_IarrayB;
		/// <summary>
		/// Native callback shape: the JNIEnv pointer and the Java "this" reference come first, then
		/// the Java parameters, with object parameters passed as raw handles.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate IntPtr n_GetConnectedPeerAgentHandler (IntPtr jnienv, IntPtr native__this);
		
		/// <summary>
		/// Its name matches the third argument of the Register attribute on ConnectedPeerAgent,
		/// which is how it is found when the Java native method is bound; the first call creates
		/// the delegate and later calls return the cached one.
		/// </summary>
		private static Delegate GetGetConnectedPeerAgentHandler ()
		{
			if (cb_getConnectedPeerAgent == null)
				cb_getConnectedPeerAgent = JNINativeWrapper.CreateDelegate ((n_GetConnectedPeerAgentHandler) n_GetConnectedPeerAgent);
			return cb_getConnectedPeerAgent;
		}
		
		/// <summary>
		/// Called from Java: looks up the managed peer for the Java object, reads the possibly
		/// overridden property, and returns a new local reference for Java to own.
		/// </summary>
		static IntPtr n_GetConnectedPeerAgent (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the JNI caller owns native__this, so the lookup must
			// not release it.
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.ConnectedPeerAgent);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate bool n_IsConnectedHandler (IntPtr jnienv, IntPtr native__this);
		
		/// <summary>
		/// Lazily creates and caches the isConnected callback delegate, in the same way as
		/// GetGetConnectedPeerAgentHandler.
		/// </summary>
		private static Delegate GetIsConnectedHandler ()
		{
			if (cb_isConnected == null)
				cb_isConnected = JNINativeWrapper.CreateDelegate ((n_IsConnectedHandler) n_IsConnected);
			return cb_isConnected;
		}
		
		/// <summary>
		/// Java calls isConnected on a managed subclass; the call reaches the managed IsConnected
		/// property, including any override.
		/// </summary>
		static bool n_IsConnected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsConnected;
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_CloseHandler (IntPtr jnienv, IntPtr native__this);
		
		/// <summary>
		/// Lazily creates and caches the close callback delegate.
		/// </summary>
		private static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate ((n_CloseHandler) n_Close);
			return cb_close;
		}
		
		/// <summary>
		/// Routes a Java close call to the managed Close, so a managed override runs when Java
		/// closes the socket.
		/// </summary>
		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Close ();
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_OnError_ILjava_lang_String_IHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, int p2);
		
		/// <summary>
		/// Lazily creates and caches the onError callback delegate.
		/// </summary>
		private static Delegate GetOnError_ILjava_lang_String_IHandler ()
		{
			if (cb_onError_ILjava_lang_String_I == null)
				cb_onError_ILjava_lang_String_I = JNINativeWrapper.CreateDelegate ((n_OnError_ILjava_lang_String_IHandler) n_OnError_ILjava_lang_String_I);
			return cb_onError_ILjava_lang_String_I;
		}
		
		/// <summary>
		/// Java reports an error; the two ints pass through unchanged and the message handle is
		/// turned into a managed string before the abstract OnError runs.
		/// </summary>
		static void n_OnError_ILjava_lang_String_I (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, int p2)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The string is read without taking over the caller's reference.
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnError (p0, p1, p2);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_OnReceive_IarrayBHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1);
		
		/// <summary>
		/// Lazily creates and caches the onReceive callback delegate.
		/// </summary>
		private static Delegate GetOnReceive_IarrayBHandler ()
		{
			if (cb_onReceive_IarrayB == null)
				cb_onReceive_IarrayB = JNINativeWrapper.CreateDelegate ((n_OnReceive_IarrayBHandler) n_OnReceive_IarrayB);
			return cb_onReceive_IarrayB;
		}
		
		/// <summary>
		/// Delivers data received by Java: copies the Java byte[] into a managed array, runs the
		/// managed OnReceive, then writes any changes back into the Java array.
		/// </summary>
		static void n_OnReceive_IarrayB (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed array is a copy, so edits made by OnReceive reach Java only through the
			// CopyArray step after the call.
			byte[] p1 = (byte[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.OnReceive (p0, p1);
			// Skipped when GetArray produced null, so no write-back is attempted for a null Java
			// array.
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_OnServiceConnectionLost_IHandler (IntPtr jnienv, IntPtr native__this, int p0);
		
		/// <summary>
		/// Lazily creates and caches the onServiceConnectionLost callback delegate.
		/// </summary>
		private static Delegate GetOnServiceConnectionLost_IHandler ()
		{
			if (cb_onServiceConnectionLost_I == null)
				cb_onServiceConnectionLost_I = JNINativeWrapper.CreateDelegate ((n_OnServiceConnectionLost_IHandler) n_OnServiceConnectionLost_I);
			return cb_onServiceConnectionLost_I;
		}
		
		/// <summary>
		/// Passes the int reason code from Java straight to the protected abstract
		/// OnServiceConnectionLost.
		/// </summary>
		static void n_OnServiceConnectionLost_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnServiceConnectionLost (p0);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_SecureSend_IarrayBHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1);
		
		/// <summary>
		/// Lazily creates and caches the secureSend callback delegate.
		/// </summary>
		private static Delegate GetSecureSend_IarrayBHandler ()
		{
			if (cb_secureSend_IarrayB == null)
				cb_secureSend_IarrayB = JNINativeWrapper.CreateDelegate ((n_SecureSend_IarrayBHandler) n_SecureSend_IarrayB);
			return cb_secureSend_IarrayB;
		}
		
		/// <summary>
		/// Java calls secureSend on a managed subclass: the array is copied in, the managed
		/// SecureSend runs, and any changes are copied back to Java.
		/// </summary>
		static void n_SecureSend_IarrayB (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			byte[] p1 = (byte[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.SecureSend (p0, p1);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_Send_IarrayBHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1);
		
		/// <summary>
		/// Lazily creates and caches the send callback delegate.
		/// </summary>
		private static Delegate GetSend_IarrayBHandler ()
		{
			if (cb_send_IarrayB == null)
				cb_send_IarrayB = JNINativeWrapper.CreateDelegate ((n_Send_IarrayBHandler) n_Send_IarrayB);
			return cb_send_IarrayB;
		}
		
		/// <summary>
		/// Same copy-in, call, copy-back sequence as n_SecureSend_IarrayB, for Send.
		/// </summary>
		static void n_Send_IarrayB (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			byte[] p1 = (byte[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.Send (p0, p1);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_SendCompressed_IarrayBHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1);
		
		/// <summary>
		/// Lazily creates and caches the sendCompressed callback delegate.
		/// </summary>
		private static Delegate GetSendCompressed_IarrayBHandler ()
		{
			if (cb_sendCompressed_IarrayB == null)
				cb_sendCompressed_IarrayB = JNINativeWrapper.CreateDelegate ((n_SendCompressed_IarrayBHandler) n_SendCompressed_IarrayB);
			return cb_sendCompressed_IarrayB;
		}
		
		/// <summary>
		/// Same copy-in, call, copy-back sequence as n_SecureSend_IarrayB, for SendCompressed.
		/// </summary>
		static void n_SendCompressed_IarrayB (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			byte[] p1 = (byte[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.SendCompressed (p0, p1);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
		
		[UnmanagedFunctionPointer (CallingConvention.Winapi)]
		delegate void n_SendUncompressed_IarrayBHandler (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1);
		
		/// <summary>
		/// Lazily creates and caches the sendUncompressed callback delegate.
		/// </summary>
		private static Delegate GetSendUncompressed_IarrayBHandler ()
		{
			if (cb_sendUncompressed_IarrayB == null)
				cb_sendUncompressed_IarrayB = JNINativeWrapper.CreateDelegate ((n_SendUncompressed_IarrayBHandler) n_SendUncompressed_IarrayB);
			return cb_sendUncompressed_IarrayB;
		}
		
		/// <summary>
		/// Same copy-in, call, copy-back sequence as n_SecureSend_IarrayB, for SendUncompressed.
		/// </summary>
		static void n_SendUncompressed_IarrayB (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			global::Com.Samsung.Android.Sdk.Accessory.SASocket __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SASocket> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			byte[] p1 = (byte[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.SendUncompressed (p0, p1);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
		
		/// <summary>
		/// JNI class handle for com/samsung/android/sdk/accessory/SASocket; "new" hides the member
		/// of the same name that is inherited from the base class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}



		/// <summary>
		/// Binds the Java class name to SASocket; every Invoke* call and the class handle above go
		/// through this one shared table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/samsung/android/sdk/accessory/SASocket", typeof (SASocket));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Makes the base-class machinery use this class's member table, so methods are
			// resolved against the SASocket Java class.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Reports the Java class handle this binding maps, taken from the same _members table.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			// Reports the managed type registered in _members, which is SASocket here.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether the wrapper takes over the given
		/// reference or leaves it with the caller.
		/// </summary>
		protected SASocket (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Java constructor taking one String, with signature (Ljava/lang/String;)V.
		/// </summary>
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		protected unsafe SASocket (string? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Ljava/lang/String;)V";

			// If a handle is already set, the Java object already exists and the managed object is
			// only being attached to it, so a second Java instance must not be created.
			if (Handle != IntPtr.Zero)
				return;

			// The string is turned into a Java local reference for the constructor argument and
			// released in the finally block.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Passes the runtime type so that creation targets the actual subclass, then the
				// handle is stored and construction is completed; this order is required because
				// FinishCreateInstance needs the handle that SetHandle stores.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	}

	/// <summary>
	/// Concrete wrapper for Java SASocket objects that have no managed subclass, so an abstract
	/// SASocket reference can still be turned into a usable managed object.
	/// </summary>
	[global::Android.Runtime.Register ("com/samsung/android/sdk/accessory/SASocket", DoNotGenerateAcw=true)]
	internal class SASocketInvoker : SASocket {
		/// <summary>
		/// Only an activation constructor exists; instances wrap Java objects that already exist
		/// and are never created from managed code.
		/// </summary>
		public SASocketInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Separate member table keyed to SASocketInvoker, sharing the same Java class name as
		/// SASocket's table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/samsung/android/sdk/accessory/SASocket", typeof (SASocketInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Gives the overrides below this class's table, so their calls resolve against the
			// Java class.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			// Reports SASocketInvoker as the managed type registered for this binding.
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onError' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register ("onError", "(ILjava/lang/String;I)V", "GetOnError_ILjava_lang_String_IHandler")]
		public override unsafe void OnError (int p0, string? p1, int p2)
		{
			// Forwards the abstract OnError to the Java implementation, sending the message as a
			// Java string whose local reference is released afterwards.
			const string __id = "onError.(ILjava/lang/String;I)V";
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				// The abstract-method call is used because the managed side has no body of its
				// own; Java's implementation handles it.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[global::Android.Runtime.Register ("onReceive", "(I[B)V", "GetOnReceive_IarrayBHandler")]
		public override unsafe void OnReceive (int p0, byte[] p1)
		{
			// Forwards OnReceive to Java; the array is copied to Java, then copied back after the
			// call so p1 holds any changes Java made.
			const string __id = "onReceive.(I[B)V";
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				// The copy-back and the delete are both skipped for a null p1.
				if (p1 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SASocket']/method[@name='onServiceConnectionLost' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("onServiceConnectionLost", "(I)V", "GetOnServiceConnectionLost_IHandler")]
		protected override unsafe void OnServiceConnectionLost (int p0)
		{
			// Forwards OnServiceConnectionLost to Java with its single int; there is no reference
			// argument, so no cleanup block is needed.
			const string __id = "onServiceConnectionLost.(I)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
		}

	}
}
