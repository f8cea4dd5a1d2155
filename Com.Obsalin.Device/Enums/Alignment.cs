/*
 * Gives managed code the Java enum Alignment and its three constants, Center, Left and Right.
 * Every member first gets the Java class through class_ref. On its first run it looks up a JNI
 * field or method ID and keeps it in a static field, then calls into Java and wraps the reference
 * that comes back. Nothing besides those IDs and the class handle is held on the managed side, so
 * each read is a fresh JNI call.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/Alignment", DoNotGenerateAcw=true)]
	public sealed class Alignment : global::Java.Lang.Enum {

		/// <summary>
		/// Zero until Center is first read; after that it holds the JNI field ID that later reads
		/// reuse.
		/// </summary>
		static IntPtr CENTER_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']/field[@name='CENTER']"
		[Register ("CENTER")]
		public static global::Com.Obsalin.Device.Enums.Alignment Center {
			get {
				// Two threads reading at once may both do the lookup; each stores the same ID.
				if (CENTER_jfieldId == System.IntPtr.Zero)
					CENTER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CENTER", "Lcom/obsalin/device/enums/Alignment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CENTER_jfieldId);
				// TransferLocalRef gives the local reference to the wrapper, which then owns and
				// frees it.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Alignment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr LEFT_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']/field[@name='LEFT']"
		[Register ("LEFT")]
		public static global::Com.Obsalin.Device.Enums.Alignment Left {
			get {
				if (LEFT_jfieldId == System.IntPtr.Zero)
					LEFT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LEFT", "Lcom/obsalin/device/enums/Alignment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, LEFT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Alignment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr RIGHT_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']/field[@name='RIGHT']"
		[Register ("RIGHT")]
		public static global::Com.Obsalin.Device.Enums.Alignment Right {
			get {
				if (RIGHT_jfieldId == System.IntPtr.Zero)
					RIGHT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RIGHT", "Lcom/obsalin/device/enums/Alignment;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, RIGHT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Alignment> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// The ref argument lets FindClass store the class handle on first use, so all
				// members of Alignment share one lookup.
				return JNIEnv.FindClass ("com/obsalin/device/enums/Alignment", ref java_class_handle);
			}
		}

		/// <summary>
		/// With ThresholdType, this tells the base wrapper which Java class and managed type this
		/// class stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Alignment); }
		}

		/// <summary>
		/// Wraps an existing Java reference, with transfer saying who owns it. Because it is
		/// internal, callers outside the assembly can get instances only from the getters, ValueOf
		/// and Values.
		/// </summary>
		internal Alignment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Alignment;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.Alignment ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Alignment;");
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// Matching is exact, so "LEFT" yields Left, while "Left" or an unknown name makes
				// Java's valueOf throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Alignment> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Runs even when valueOf throws, so the Java string made from name is always
				// released.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Alignment']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/Alignment;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.Alignment[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/Alignment;");
			try {
				return (global::Com.Obsalin.Device.Enums.Alignment[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.Alignment));
			} finally {
			}
		}
	}
}
