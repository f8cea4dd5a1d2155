/*
 * Wraps the Java enum ShiftDirection, which ICFD.Shift takes, as a sealed C# class exposing its
 * HOME, LEFT and RIGHT constants. Every getter and the ValueOf and Values helpers first resolve
 * the Java class through class_ref, which caches its handle in java_class_handle. Each then looks
 * up its field or method ID once, keeps it in a static field, and turns the JNI result into a
 * managed wrapper that owns the returned reference.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Enums {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/ShiftDirection", DoNotGenerateAcw=true)]
	public sealed class ShiftDirection : global::Java.Lang.Enum {


		/// <summary>
		/// Cached JNI field ID for HOME. IntPtr.Zero means it has not been looked up yet, so the
		/// first read of Home fills it and later reads reuse it.
		/// </summary>
		static IntPtr HOME_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']/field[@name='HOME']"
		[Register ("HOME")]
		public static global::Com.Obsalin.Device.Enums.ShiftDirection Home {
			get {
				if (HOME_jfieldId == IntPtr.Zero)
					HOME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HOME", "Lcom/obsalin/device/enums/ShiftDirection;");
				// GetStaticObjectField returns a JNI local reference. Passing TransferLocalRef on
				// the next line hands it to the wrapper, which releases it, so no DeleteLocalRef
				// follows here.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, HOME_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ShiftDirection> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr LEFT_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']/field[@name='LEFT']"
		[Register ("LEFT")]
		public static global::Com.Obsalin.Device.Enums.ShiftDirection Left {
			get {
				if (LEFT_jfieldId == IntPtr.Zero)
					LEFT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LEFT", "Lcom/obsalin/device/enums/ShiftDirection;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, LEFT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ShiftDirection> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr RIGHT_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']/field[@name='RIGHT']"
		[Register ("RIGHT")]
		public static global::Com.Obsalin.Device.Enums.ShiftDirection Right {
			get {
				if (RIGHT_jfieldId == IntPtr.Zero)
					RIGHT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RIGHT", "Lcom/obsalin/device/enums/ShiftDirection;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, RIGHT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ShiftDirection> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the class handle that JNIEnv.FindClass fills on the first use of class_ref and
		/// returns on later calls. Every field and method lookup in this type goes through it.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/ShiftDirection", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report to the Java.Lang.Object base the Java class and
		/// managed type this wrapper stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ShiftDirection); }
		}

		/// <summary>
		/// Wraps an existing Java reference, with transfer deciding how the wrapper treats that
		/// reference. GetObject builds instances through this constructor from the handles it
		/// receives.
		/// </summary>
		internal ShiftDirection (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ShiftDirection;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.ShiftDirection ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ShiftDirection;");
			// The name becomes a Java string local reference, which is deleted in finally even
			// when valueOf throws. Java's valueOf matches names exactly: "LEFT" gives Left, while
			// "left" makes the Java call throw IllegalArgumentException.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				global::Com.Obsalin.Device.Enums.ShiftDirection __ret = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ShiftDirection> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/enum[@name='ShiftDirection']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/ShiftDirection;", "")]
		public static global::Com.Obsalin.Device.Enums.ShiftDirection[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/ShiftDirection;");
			try {
				// Each call asks Java for a fresh values array, and GetArray converts it into a
				// new managed array of ShiftDirection wrappers, taking ownership of the local
				// reference.
				return (global::Com.Obsalin.Device.Enums.ShiftDirection[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.ShiftDirection));
			} finally {
			}
		}
	}
}
