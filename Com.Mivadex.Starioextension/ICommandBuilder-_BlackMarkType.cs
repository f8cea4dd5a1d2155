/*
 * Binds a Java enum of black-mark types (Invalid, Valid, ValidWithDetection) so C# code can read
 * its constants and call valueOf and values. It follows the same pattern as the rotation enum:
 * class_ref caches the Java class handle, and each member lazily caches its JNI ID before making
 * the call. Returned references are wrapped with TransferLocalRef ownership.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath enum reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BlackMarkType']"
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$BlackMarkType", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderBlackMarkType : global::Java.Lang.Enum {


		/// <summary>
		/// Zero until Invalid is first read. After that it holds the field ID that later reads
		/// reuse.
		/// </summary>
		static IntPtr Invalid_jfieldId;

		[Register ("Invalid")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType Invalid {
			get {
				if (Invalid_jfieldId == IntPtr.Zero)
					Invalid_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Invalid", "Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;");
				// The ! asserts that the Java static field yields a non-null object. The
				// descriptor string above must match the field's Java type exactly for
				// GetStaticFieldID to find it.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType> (JNIEnv.GetStaticObjectField (class_ref, Invalid_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Field-ID cache for Valid, populated on first use.
		/// </summary>
		static IntPtr Valid_jfieldId;

		[Register ("Valid")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType Valid {
			get {
				if (Valid_jfieldId == IntPtr.Zero)
					Valid_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Valid", "Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType> (JNIEnv.GetStaticObjectField (class_ref, Valid_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Field-ID cache for ValidWithDetection, populated on first use.
		/// </summary>
		static IntPtr ValidWithDetection_jfieldId;

		[Register ("ValidWithDetection")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType ValidWithDetection {
			get {
				if (ValidWithDetection_jfieldId == IntPtr.Zero)
					ValidWithDetection_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ValidWithDetection", "Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType> (JNIEnv.GetStaticObjectField (class_ref, ValidWithDetection_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Written by JNIEnv.FindClass through ref on the first class_ref access and reused after
		/// that.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$BlackMarkType", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
				get { return class_ref; }
		}

		/// <summary>
		/// Names the managed type paired with ThresholdClass for the Java.Lang.Object base.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderBlackMarkType); }
		}

		/// <summary>
		/// Used by the binding runtime to wrap a Java BlackMarkType reference. It is internal, so
		/// callers get instances only through the static members.
		/// </summary>
		internal CommandBuilderBlackMarkType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BlackMarkType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType ValueOf (string? p0)
		{
			// The method ID is looked up only once. It stays valid for later calls on the same
			// class.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// Each call reserves stack space for its single JValue argument.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm!;
			} finally {
				// Releases the temporary Java string even when CallStaticObjectMethod throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BlackMarkType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BlackMarkType;");
			// The result is a fresh managed array that wraps each Java constant returned by
			// values.
			return (global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderBlackMarkType));
		}

	}
}
