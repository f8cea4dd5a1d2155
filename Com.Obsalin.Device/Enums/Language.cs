/*
 * Wraps the Java enum Language, whose only constant shown here is English, for managed use.
 * English, ValueOf and Values each cache a JNI ID in a static field on first use. They then find
 * the class through class_ref, call into Java and wrap the result.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Language']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/Language", DoNotGenerateAcw=true)]
	public sealed class Language : global::Java.Lang.Enum {

		/// <summary>
		/// Zero until English is first read, then its cached field ID.
		/// </summary>
		static IntPtr ENGLISH_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Language']/field[@name='ENGLISH']"
		[Register ("ENGLISH")]
		public static global::Com.Obsalin.Device.Enums.Language English {
			get {
				if (ENGLISH_jfieldId == System.IntPtr.Zero)
					ENGLISH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ENGLISH", "Lcom/obsalin/device/enums/Language;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ENGLISH_jfieldId);
				// The wrapper takes ownership of the local reference, so nothing here deletes it.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Language> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// The class handle is stored in java_class_handle on the first call and reused
				// afterwards.
				return JNIEnv.FindClass ("com/obsalin/device/enums/Language", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Language); }
		}

		/// <summary>
		/// Internal: outside this assembly, a Language comes only from English, ValueOf or Values.
		/// </summary>
		internal Language (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Language']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Language;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.Language ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/Language;");
			// The Java string made from name is released in finally, whether valueOf returns or
			// throws.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// Matching is exact: "ENGLISH" gives English, while "English" makes the Java call
				// throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.Language> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='Language']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/Language;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.Language[] Values ()
		{
			// The values method ID is fetched once and kept for later calls.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/Language;");
			try {
				// Each element of the Java array comes back wrapped as Language.
				return (global::Com.Obsalin.Device.Enums.Language[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.Language));
			} finally {
			}
		}
	}
}
