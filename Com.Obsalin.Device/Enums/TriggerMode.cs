/*
 * Wraps the Java enum TriggerMode, whose AUTO and TRIGGERED constants are passed to
 * IBarCodeReader.SetTriggerMode. Constants and the ValueOf and Values helpers are reached over JNI
 * through the class handle cached by class_ref. Each member ID is looked up on first use and kept
 * in a static field, and results come back as managed wrappers that own the JNI reference.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Enums {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='TriggerMode']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/TriggerMode", DoNotGenerateAcw=true)]
	public sealed class TriggerMode : global::Java.Lang.Enum {


		/// <summary>
		/// IntPtr.Zero until Auto is first read; the Triggered field ID is cached the same way in
		/// TRIGGERED_jfieldId.
		/// </summary>
		static IntPtr AUTO_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='TriggerMode']/field[@name='AUTO']"
		[Register ("AUTO")]
		public static global::Com.Obsalin.Device.Enums.TriggerMode Auto {
			get {
				if (AUTO_jfieldId == IntPtr.Zero)
					AUTO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "AUTO", "Lcom/obsalin/device/enums/TriggerMode;");
				// TransferLocalRef on the next line gives this local reference to the returned
				// wrapper, which releases it.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, AUTO_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.TriggerMode> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr TRIGGERED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='TriggerMode']/field[@name='TRIGGERED']"
		[Register ("TRIGGERED")]
		public static global::Com.Obsalin.Device.Enums.TriggerMode Triggered {
			get {
				if (TRIGGERED_jfieldId == IntPtr.Zero)
					TRIGGERED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRIGGERED", "Lcom/obsalin/device/enums/TriggerMode;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRIGGERED_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.TriggerMode> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Filled by JNIEnv.FindClass on first access to class_ref, so the Java class is resolved
		/// once and shared by all lookups in this type.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/TriggerMode", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (TriggerMode); }
		}

		/// <summary>
		/// Wraps a Java TriggerMode reference handed over by GetObject, honoring the ownership
		/// given in transfer.
		/// </summary>
		internal TriggerMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='TriggerMode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/TriggerMode;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.TriggerMode ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/TriggerMode;");
			// Local Java string for the name, deleted in finally whether or not valueOf succeeds.
			// ValueOf("AUTO") yields Auto, and an unmatched name makes the Java side throw.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				global::Com.Obsalin.Device.Enums.TriggerMode __ret = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.TriggerMode> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='TriggerMode']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/TriggerMode;", "")]
		public static global::Com.Obsalin.Device.Enums.TriggerMode[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/TriggerMode;");
			try {
				// Converts the Java values array into a new managed TriggerMode array on each
				// call, with the wrapper side owning the returned local reference.
				return (global::Com.Obsalin.Device.Enums.TriggerMode[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.TriggerMode));
			} finally {
			}
		}
	}
}
