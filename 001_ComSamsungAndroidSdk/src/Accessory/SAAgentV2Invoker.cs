/*
 * Lets a Java object of class SAAgentV2 be wrapped in C# when no more specific managed subclass is
 * available. It supplies only its own JNI member table and the handle-wrapping constructor, so
 * every call runs through inherited SAAgentV2 members.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Samsung.Android.Sdk.Accessory {
	[global::Android.Runtime.Register ("com/samsung/android/sdk/accessory/SAAgentV2", DoNotGenerateAcw=true)]
	internal class SAAgentV2Invoker : global::Com.Samsung.Android.Sdk.Accessory.SAAgentV2 {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/samsung/android/sdk/accessory/SAAgentV2", typeof (SAAgentV2Invoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public SAAgentV2Invoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
	}
}
