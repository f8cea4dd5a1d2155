/*
 * Wraps the Java enum Status, with constants DISABLED, ENABLED and UNKNOWN, which IBarCodeReader
 * and IMotionSensor return from their Status property. Each getter and the ValueOf and Values
 * helpers resolve the Java class through class_ref and look up a member ID once into a static
 * field. They then turn the JNI result into a managed wrapper that owns the returned reference.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Enums {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/Status", DoNotGenerateAcw=true)]
	public sealed class Status : global::Java.Lang.Enum {


		/// <summary>
		/// Stays zero until Disabled is first read, after which the lookup is skipped.
		/// ENABLED_jfieldId and UNKNOWN_jfieldId follow the same rule for their constants.
		/// </summary>
		static IntPtr DISABLED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']/field[@name='DISABLED']"
		[Register ("DISABLED")]
		public static global::Com.Obsalin.Device.Enums.Status Disabled {
			get {
				if (DISABLED_jfieldId == IntPtr.Zero)
					DISABLED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DISABLED", "Lcom/obsalin/device/enums/Status;");
				// The local reference returned here is owned by the wrapper built on the next line
				// because of TransferLocalRef, so it is not deleted in this getter.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DISABLED_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Status> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr ENABLED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']/field[@name='ENABLED']"
		[Register ("ENABLED")]
		public static global::Com.Obsalin.Device.Enums.Status Enabled {
			get {
				if (ENABLED_jfieldId == IntPtr.Zero)
					ENABLED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ENABLED", "Lcom/obsalin/device/enums/Status;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ENABLED_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Status> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr UNKNOWN_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']/field[@name='UNKNOWN']"
		[Register ("UNKNOWN")]
		public static global::Com.Obsalin.Device.Enums.Status Unknown {
			get {
				if (UNKNOWN_jfieldId == IntPtr.Zero)
					UNKNOWN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UNKNOWN", "Lcom/obsalin/device/enums/Status;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, UNKNOWN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Status> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Class handle cached by JNIEnv.FindClass on the first read of class_ref and reused
		/// afterwards by every lookup in this class.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/Status", ref java_class_handle);
			}
		}

		/// <summary>
		/// Gives the Java.Lang.Object base the Java class, and ThresholdType below the managed
		/// type, that this wrapper is bound to.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Status); }
		}

		/// <summary>
		/// Builds a wrapper around an existing Java Status reference. GetObject calls it when
		/// converting the handles returned by the getters and by ValueOf.
		/// </summary>
		internal Status (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Status;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.Status ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Status;");
			// ValueOf("ENABLED") returns Enabled. A name with no matching constant makes the Java
			// call throw, and the string's local reference is still deleted in the finally block.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				global::Com.Obsalin.Device.Enums.Status __ret = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Status> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='Status']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/Status;", "")]
		public static global::Com.Obsalin.Device.Enums.Status[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/Status;");
			try {
				// Every call returns a new managed array built by GetArray from the Java values
				// array, with one Status wrapper per Java constant.
				return (global::Com.Obsalin.Device.Enums.Status[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.Status));
			} finally {
			}
		}
	}
}
