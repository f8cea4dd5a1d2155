/*
 * Wraps the Java enum UnitType, exposing its METRIC and US constants to C#. All access goes over
 * JNI through the class handle cached by class_ref. Each field or method ID is looked up on first
 * use and stored in a static field, and returned references are owned by the managed wrappers
 * built from them.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Enums {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='UnitType']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/UnitType", DoNotGenerateAcw=true)]
	public sealed class UnitType : global::Java.Lang.Enum {


		/// <summary>
		/// Field ID for METRIC, zero until the first read of Metric. US_jfieldId caches the ID for
		/// Us the same way.
		/// </summary>
		static IntPtr METRIC_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='UnitType']/field[@name='METRIC']"
		[Register ("METRIC")]
		public static global::Com.Obsalin.Device.Enums.UnitType Metric {
			get {
				if (METRIC_jfieldId == IntPtr.Zero)
					METRIC_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "METRIC", "Lcom/obsalin/device/enums/UnitType;");
				// The local reference from this call is handed to the wrapper by TransferLocalRef,
				// so the getter does not delete it.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, METRIC_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.UnitType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr US_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='UnitType']/field[@name='US']"
		[Register ("US")]
		public static global::Com.Obsalin.Device.Enums.UnitType Us {
			get {
				if (US_jfieldId == IntPtr.Zero)
					US_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "US", "Lcom/obsalin/device/enums/UnitType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, US_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.UnitType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached class handle set by JNIEnv.FindClass the first time class_ref is read and reused
		/// by every later lookup.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/UnitType", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (UnitType); }
		}

		/// <summary>
		/// Constructor used by GetObject to wrap a Java UnitType reference, with ownership taken
		/// according to transfer.
		/// </summary>
		internal UnitType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='UnitType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/UnitType;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.UnitType ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/UnitType;");
			// The Java string is freed in finally even if valueOf throws. ValueOf("US") gives Us,
			// and names are matched exactly, so "us" fails on the Java side.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				global::Com.Obsalin.Device.Enums.UnitType __ret = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.UnitType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='UnitType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/UnitType;", "")]
		public static global::Com.Obsalin.Device.Enums.UnitType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/UnitType;");
			try {
				// A new managed array of UnitType wrappers is built from the Java values array on
				// every call.
				return (global::Com.Obsalin.Device.Enums.UnitType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.UnitType));
			} finally {
			}
		}
	}
}
