/*
 * Brings a Java enum with seven constants into managed code as static properties, along with
 * ValueOf and Values. All nine public members follow one path. Each takes the shared class handle
 * from class_ref and looks up a JNI field or method ID the first time. It keeps that ID in its own
 * static field, then calls Java and wraps the returned reference with ownership transferred. Only
 * IDs and the class handle are cached, so each property read or call crosses into Java again. Code
 * outside the assembly cannot create instances; they come only from these members.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/ObsalinPlatform", DoNotGenerateAcw=true)]
	public sealed class ObsalinPlatform : global::Java.Lang.Enum {

		/// <summary>
		/// Field ID for AECM; a zero value means Aecm has not been read yet.
		/// </summary>
		static IntPtr AECM_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='AECM']"
		[Register ("AECM")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform Aecm {
			get {
				// The check and store are not locked, so racing first reads may both look up the
				// ID; they store the same value.
				if (AECM_jfieldId == System.IntPtr.Zero)
					AECM_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "AECM", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, AECM_jfieldId);
				// TransferLocalRef hands the local reference from GetStaticObjectField to the new
				// wrapper, which releases it.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Each constant has its own ID field, so the lookup for one never fills in another.
		/// </summary>
		static IntPtr I_SERIES_1_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='I_SERIES_1']"
		[Register ("I_SERIES_1")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform ISeries1 {
			get {
				if (I_SERIES_1_jfieldId == System.IntPtr.Zero)
					I_SERIES_1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "I_SERIES_1", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, I_SERIES_1_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr I_SERIES_2_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='I_SERIES_2']"
		[Register ("I_SERIES_2")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform ISeries2 {
			get {
				if (I_SERIES_2_jfieldId == System.IntPtr.Zero)
					I_SERIES_2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "I_SERIES_2", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, I_SERIES_2_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr PAYPOINT_1_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='PAYPOINT_1']"
		[Register ("PAYPOINT_1")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform Paypoint1 {
			get {
				if (PAYPOINT_1_jfieldId == System.IntPtr.Zero)
					PAYPOINT_1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAYPOINT_1", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PAYPOINT_1_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr PAYPOINT_2_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='PAYPOINT_2']"
		[Register ("PAYPOINT_2")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform Paypoint2 {
			get {
				if (PAYPOINT_2_jfieldId == System.IntPtr.Zero)
					PAYPOINT_2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAYPOINT_2", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PAYPOINT_2_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Java names with underscores map to the property names here, for example PAYPOINT_REFRESH
		/// to PaypointRefresh; ValueOf expects the Java form.
		/// </summary>
		static IntPtr PAYPOINT_REFRESH_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='PAYPOINT_REFRESH']"
		[Register ("PAYPOINT_REFRESH")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform PaypointRefresh {
			get {
				if (PAYPOINT_REFRESH_jfieldId == System.IntPtr.Zero)
					PAYPOINT_REFRESH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAYPOINT_REFRESH", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PAYPOINT_REFRESH_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr PUCK_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/field[@name='PUCK']"
		[Register ("PUCK")]
		public static global::Com.Obsalin.Device.Enums.ObsalinPlatform Puck {
			// Like the other getters, a read returns a wrapper for the Java constant, not a cached
			// managed value.
			get {
				if (PUCK_jfieldId == System.IntPtr.Zero)
					PUCK_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PUCK", "Lcom/obsalin/device/enums/ObsalinPlatform;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PUCK_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This handle is shared by all ObsalinPlatform members and is resolved once through
		/// FindClass.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// The getters, ValueOf and Values go through this property rather than reading
		/// java_class_handle directly, so none of them can use the handle before the class is
		/// found.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/ObsalinPlatform", ref java_class_handle);
			}
		}

		/// <summary>
		/// The runtime uses this pair to bind calls to the ObsalinPlatform Java class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ObsalinPlatform); }
		}

		/// <summary>
		/// Wraps an existing reference with the given ownership. It is internal and the class is
		/// sealed, so no code outside the assembly can create or derive new instances.
		/// </summary>
		internal ObsalinPlatform (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ObsalinPlatform;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.ObsalinPlatform ValueOf (string name)
		{
			// The valueOf method ID is found once and reused by later calls.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ObsalinPlatform;");
			// name becomes a Java string whose local reference this method owns until finally.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// A one-slot argument array on the stack carries the string handle into the call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// Exact names only: "I_SERIES_1" returns ISeries1, while "ISeries1" or an unknown
				// name makes Java's valueOf throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ObsalinPlatform> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Releases the string on both paths, so repeated failing lookups do not fill the
				// local reference table.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ObsalinPlatform']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/ObsalinPlatform;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.ObsalinPlatform[] Values ()
		{
			// Caches the values method ID on the first call.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/ObsalinPlatform;");
			try {
				// GetArray adopts the local array reference and wraps each element as
				// ObsalinPlatform.
				return (global::Com.Obsalin.Device.Enums.ObsalinPlatform[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.ObsalinPlatform));
			} finally {
			}
		}
	}
}
