/*
 * Maps the Java enum BcrEnableControl and its constants Full, None and Toggle into managed code.
 * The three constant getters share one pattern: get the class through class_ref, fetch and cache
 * the static field ID once, then read the field and wrap the result. ValueOf and Values follow the
 * same path with cached static method IDs. Apart from those IDs and the class handle, no state
 * lives on the managed side.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/BcrEnableControl", DoNotGenerateAcw=true)]
	public sealed class BcrEnableControl : global::Java.Lang.Enum {

		/// <summary>
		/// Holds the field ID for FULL once Full has been read; zero means it has not been looked
		/// up yet.
		/// </summary>
		static IntPtr FULL_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']/field[@name='FULL']"
		[Register ("FULL")]
		public static global::Com.Obsalin.Device.Enums.BcrEnableControl Full {
			get {
				if (FULL_jfieldId == System.IntPtr.Zero)
					FULL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FULL", "Lcom/obsalin/device/enums/BcrEnableControl;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FULL_jfieldId);
				// The wrapper takes over the local reference returned by GetStaticObjectField, so
				// no separate delete is needed.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BcrEnableControl> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr NONE_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']/field[@name='NONE']"
		[Register ("NONE")]
		public static global::Com.Obsalin.Device.Enums.BcrEnableControl None {
			get {
				if (NONE_jfieldId == System.IntPtr.Zero)
					NONE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NONE", "Lcom/obsalin/device/enums/BcrEnableControl;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NONE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BcrEnableControl> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr TOGGLE_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']/field[@name='TOGGLE']"
		[Register ("TOGGLE")]
		public static global::Com.Obsalin.Device.Enums.BcrEnableControl Toggle {
			get {
				if (TOGGLE_jfieldId == System.IntPtr.Zero)
					TOGGLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TOGGLE", "Lcom/obsalin/device/enums/BcrEnableControl;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TOGGLE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BcrEnableControl> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// After the first call java_class_handle is filled in, and later calls return it
				// without searching again.
				return JNIEnv.FindClass ("com/obsalin/device/enums/BcrEnableControl", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Pairs with ThresholdClass so the base wrapper knows which managed type matches the Java
		/// class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (BcrEnableControl); }
		}

		/// <summary>
		/// Used when a Java reference is wrapped. It is internal, so other assemblies cannot create
		/// instances and must go through the static members.
		/// </summary>
		internal BcrEnableControl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/BcrEnableControl;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.BcrEnableControl ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/BcrEnableControl;");
			// Converts name to a Java string; its local reference is released in finally.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// One stack slot carries the string handle as the only argument of valueOf.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// For example, "TOGGLE" yields Toggle. Names are case-sensitive, and one that
				// matches no constant makes the Java call throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.BcrEnableControl> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='BcrEnableControl']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/BcrEnableControl;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.BcrEnableControl[] Values ()
		{
			// Caches the method ID for values on the first call; later calls skip the lookup.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/BcrEnableControl;");
			try {
				return (global::Com.Obsalin.Device.Enums.BcrEnableControl[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.BcrEnableControl));
			} finally {
			}
		}
	}
}
