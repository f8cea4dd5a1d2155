/*
 * Wraps the Java enum ICommandBuilder.FontStyleType, exposing the constants A and B plus the
 * static valueOf and values, using the same JNI pattern as the cut-paper wrapper. That pattern is
 * a cached class handle, lazily cached field and method IDs, and managed peers built from returned
 * local references. The only state in the file is those cached handles and IDs.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$FontStyleType", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderFontStyleType : global::Java.Lang.Enum {


		/// <summary>
		/// Each constant has its own ID cache because a JNI field ID identifies one field of one
		/// class; the ID for A cannot be used to read B.
		/// </summary>
		static IntPtr A_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.FontStyleType']/field[@name='A']"
		[Register ("A")]
		public static Com.Mivadex.Starioextension.CommandBuilderFontStyleType A {
			get {
				if (A_jfieldId == IntPtr.Zero)
					A_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "A", "Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;");
				// Each access re-reads the Java static field A and wraps the result; this code
				// keeps no managed copy of the constant.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderFontStyleType> (JNIEnv.GetStaticObjectField (class_ref, A_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr B_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.FontStyleType']/field[@name='B']"
		[Register ("B")]
		public static Com.Mivadex.Starioextension.CommandBuilderFontStyleType B {
			get {
				if (B_jfieldId == IntPtr.Zero)
					B_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "B", "Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderFontStyleType> (JNIEnv.GetStaticObjectField (class_ref, B_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		/// <summary>
		/// java_class_handle is filled by FindClass on the first use of class_ref and returned by
		/// it afterwards; every ID lookup and call in this class goes through it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$FontStyleType", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderFontStyleType); }
		}

		internal CommandBuilderFontStyleType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.FontStyleType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;", "")]
		public static unsafe Com.Mivadex.Starioextension.CommandBuilderFontStyleType ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;");
			// p0 must be a constant name spelled as in Java, such as "A"; the Java string built
			// from it is deleted in finally whether valueOf returns or throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderFontStyleType> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.FontStyleType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;", "")]
		public static Com.Mivadex.Starioextension.CommandBuilderFontStyleType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$FontStyleType;");
			// The returned array lists the constants in Java declaration order, so index 0 is the
			// constant whose Ordinal() is 0; GetArray turns the Java array into a managed
			// FontStyleType[].
			return (Com.Mivadex.Starioextension.CommandBuilderFontStyleType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderFontStyleType));
		}
	}
}
