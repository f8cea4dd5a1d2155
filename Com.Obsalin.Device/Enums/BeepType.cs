/*
 * Wraps the two-constant Java enum BeepType, Error and Success, for use from managed code. Each
 * getter, and the static ValueOf and Values methods, caches a JNI ID in a static field on first
 * use. Each then calls into the Java class found through class_ref and wraps what Java returns as
 * a BeepType. No values are stored on the managed side, so each access crosses into Java.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BeepType']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/BeepType", DoNotGenerateAcw=true)]
	public sealed class BeepType : global::Java.Lang.Enum {

		/// <summary>
		/// Zero until Error is first read, then the cached ID of the ERROR field.
		/// </summary>
		static IntPtr ERROR_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BeepType']/field[@name='ERROR']"
		[Register ("ERROR")]
		public static global::Com.Obsalin.Device.Enums.BeepType Error {
			// The ID check and assignment are not locked; racing first reads store the same value.
			get {
				if (ERROR_jfieldId == System.IntPtr.Zero)
					ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ERROR", "Lcom/obsalin/device/enums/BeepType;");
				// Reads the static field again on every access rather than caching the object.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ERROR_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BeepType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr SUCCESS_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BeepType']/field[@name='SUCCESS']"
		[Register ("SUCCESS")]
		public static global::Com.Obsalin.Device.Enums.BeepType Success {
			get {
				if (SUCCESS_jfieldId == System.IntPtr.Zero)
					SUCCESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUCCESS", "Lcom/obsalin/device/enums/BeepType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SUCCESS_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BeepType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// Caches the class handle in java_class_handle so the class is searched for only
				// once.
				return JNIEnv.FindClass ("com/obsalin/device/enums/BeepType", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BeepType); }
		}

		/// <summary>
		/// Internal, so outside the assembly instances come only from Error, Success, ValueOf or
		/// Values.
		/// </summary>
		internal BeepType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BeepType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/BeepType;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.BeepType ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/BeepType;");
			// The Java string built here is freed in finally even if the call below fails.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// Java matching is exact: "SUCCESS" gives Success, while "success" makes valueOf
				// throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BeepType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BeepType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/BeepType;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.BeepType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/BeepType;");
			try {
				// GetArray takes the returned array reference and wraps each element as BeepType.
				return (global::Com.Obsalin.Device.Enums.BeepType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.BeepType));
			} finally {
			}
		}
	}
}
