/*
 * Binds the Java SAPeerAccessory class, which also implements Android's Parcelable, to C#. Several
 * of its members come in pairs: a public virtual member and a static n_ callback. The public
 * member (the seven getters, DescribeContents and WriteToParcel) calls the matching Java method
 * through the shared _members table, using a "name.(signature)" key. The n_ callback is reached
 * from Java through a delegate that a Get…Handler method creates once and caches; it resolves the
 * managed peer and runs the managed member, so overrides in managed subclasses are honoured.
 * Strings cross the boundary through JNIEnv.NewString and JNIEnv.GetString, and Creator exposes
 * Java's static CREATOR field, which Android uses to rebuild instances from a Parcel.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Samsung.Android.Sdk.Accessory {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SAPeerAccessory']"
	[global::Android.Runtime.Register ("com/samsung/android/sdk/accessory/SAPeerAccessory", DoNotGenerateAcw=true)]
	public class SAPeerAccessory : global::Java.Lang.Object, global::Android.OS.IParcelable {
		[global::Android.Runtime.Register ("CREATOR")]
		public static global::Android.OS.IParcelableCreator? Creator {
			get {
				// Each read fetches the static field again and wraps the returned local reference,
				// which the wrapper then owns.
				return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (_members.StaticFields.GetObjectValue ("CREATOR.Landroid/os/Parcelable$Creator;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI handle of the Java class, taken from the same peer table as the instance calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Lookup keys used with this table pair the Java method name with its JNI signature, e.g.
		/// "getId.()J".
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/samsung/android/sdk/accessory/SAPeerAccessory", typeof (SAPeerAccessory));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether this wrapper takes over the
		/// reference it is given.
		/// </summary>
		protected SAPeerAccessory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_getAccessoryId;
#pragma warning disable 0169
		/// <summary>
		/// Creates the callback delegate on first use and reuses the cached one on later calls.
		/// </summary>
		static Delegate GetGetAccessoryIdHandler ()
		{
			if (cb_getAccessoryId == null)
				cb_getAccessoryId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAccessoryId);
			return cb_getAccessoryId;
		}

		/// <summary>
		/// Looks up the managed peer without taking over the Java reference, then turns its managed
		/// string into a new Java string handle for the caller.
		/// </summary>
		static IntPtr n_GetAccessoryId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.AccessoryId);
		}
#pragma warning restore 0169

		public virtual string? AccessoryId {
			[global::Android.Runtime.Register ("getAccessoryId", "()Ljava/lang/String;", "GetGetAccessoryIdHandler")]
			get {
				// "Ljava/lang/String;" in the key marks a method returning a Java String.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getAccessoryId.()Ljava/lang/String;", this, null);
				// Converts the Java string to a managed string and releases the local reference
				// that the call returned.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getAddress;
#pragma warning disable 0169
		static Delegate GetGetAddressHandler ()
		{
			if (cb_getAddress == null)
				cb_getAddress = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAddress);
			return cb_getAddress;
		}

		/// <summary>
		/// Same pattern as n_GetAccessoryId: read the managed property and hand Java a newly
		/// created string.
		/// </summary>
		static IntPtr n_GetAddress (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Address);
		}
#pragma warning restore 0169

		public virtual string? Address {
			[global::Android.Runtime.Register ("getAddress", "()Ljava/lang/String;", "GetGetAddressHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getAddress.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getId;
#pragma warning disable 0169
		static Delegate GetGetIdHandler ()
		{
			if (cb_getId == null)
				cb_getId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetId);
			return cb_getId;
		}

		/// <summary>
		/// A C# long maps directly to a JNI jlong, so the value is returned with no conversion.
		/// </summary>
		static long n_GetId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Id;
		}
#pragma warning restore 0169

		public virtual long Id {
			[global::Android.Runtime.Register ("getId", "()J", "GetGetIdHandler")]
			get {
				// "()J" is the JNI signature for a method with no arguments that returns a 64-bit
				// long.
				return _members.InstanceMethods.InvokeVirtualInt64Method ("getId.()J", this, null);
			}
		}

		static Delegate? cb_getName;
#pragma warning disable 0169
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetName);
			return cb_getName;
		}

		/// <summary>
		/// Returns Name to Java as a new Java string created from the managed value.
		/// </summary>
		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Name);
		}
#pragma warning restore 0169

		public virtual string? Name {
			[global::Android.Runtime.Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getName.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getProductId;
#pragma warning disable 0169
		static Delegate GetGetProductIdHandler ()
		{
			if (cb_getProductId == null)
				cb_getProductId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetProductId);
			return cb_getProductId;
		}

		static IntPtr n_GetProductId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ProductId);
		}
#pragma warning restore 0169

		public virtual string? ProductId {
			[global::Android.Runtime.Register ("getProductId", "()Ljava/lang/String;", "GetGetProductIdHandler")]
			get {
				// Same call-then-convert sequence as the other string getters, keyed to
				// getProductId.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getProductId.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getTransportType;
#pragma warning disable 0169
		static Delegate GetGetTransportTypeHandler ()
		{
			if (cb_getTransportType == null)
				cb_getTransportType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTransportType);
			return cb_getTransportType;
		}

		/// <summary>
		/// An int needs no marshalling; the managed property value goes straight back to Java.
		/// </summary>
		static int n_GetTransportType (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.TransportType;
		}
#pragma warning restore 0169

		public virtual int TransportType {
			[global::Android.Runtime.Register ("getTransportType", "()I", "GetGetTransportTypeHandler")]
			get {
				// "()I" means the Java method returns an int, read here through the Int32 invoke
				// variant.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getTransportType.()I", this, null);
			}
		}

		static Delegate? cb_getVendorId;
#pragma warning disable 0169
		static Delegate GetGetVendorIdHandler ()
		{
			if (cb_getVendorId == null)
				cb_getVendorId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVendorId);
			return cb_getVendorId;
		}

		/// <summary>
		/// Returns VendorId to Java as a new Java string handle.
		/// </summary>
		static IntPtr n_GetVendorId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.VendorId);
		}
#pragma warning restore 0169

		public virtual string? VendorId {
			[global::Android.Runtime.Register ("getVendorId", "()Ljava/lang/String;", "GetGetVendorIdHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getVendorId.()Ljava/lang/String;", this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_describeContents;
#pragma warning disable 0169
		static Delegate GetDescribeContentsHandler ()
		{
			if (cb_describeContents == null)
				cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
			return cb_describeContents;
		}

		/// <summary>
		/// Lets Java reach a managed override of DescribeContents.
		/// </summary>
		static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.DescribeContents ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SAPeerAccessory']/method[@name='describeContents' and count(parameter)=0]"
		[global::Android.Runtime.Register ("describeContents", "()I", "GetDescribeContentsHandler")]
		public virtual int DescribeContents ()
		{
			// Part of Android's Parcelable contract; the result comes straight from the Java
			// implementation.
			return _members.InstanceMethods.InvokeVirtualInt32Method ("describeContents.()I", this, null);
		}

		static Delegate? cb_writeToParcel_Landroid_os_Parcel_I;
#pragma warning disable 0169
		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// Java-side entry for writeToParcel: wraps both the accessory and the parcel without
		/// taking over either reference, then calls the managed method.
		/// </summary>
		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Samsung.Android.Sdk.Accessory.SAPeerAccessory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The raw int flags become the ParcelableWriteFlags enum by a plain cast, so an
			// incoming 1 becomes the enum member whose value is 1.
			var p1 = (global::Android.OS.ParcelableWriteFlags) native_p1;
			__this.WriteToParcel (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.samsung.android.sdk.accessory']/class[@name='SAPeerAccessory']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public virtual unsafe void WriteToParcel (global::Android.OS.Parcel? p0, [global::Android.Runtime.GeneratedEnum] global::Android.OS.ParcelableWriteFlags p1)
		{
			// The finally block runs even when the Java call throws, so p0 stays reachable either
			// way.
			try {
				// Two JNI argument slots on the stack, one for the parcel handle and one for the
				// int flags, in the order of the "(Landroid/os/Parcel;I)V" signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null parcel is sent as a null JNI reference (IntPtr.Zero) instead of reading
				// Handle from a null object.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((int) p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("writeToParcel.(Landroid/os/Parcel;I)V", this, __args);
			} finally {
				// Keeps the managed parcel wrapper alive until the Java call has returned, so its
				// handle is not collected while Java is still using it.
				global::System.GC.KeepAlive (p0);
			}
		}

	}
}
