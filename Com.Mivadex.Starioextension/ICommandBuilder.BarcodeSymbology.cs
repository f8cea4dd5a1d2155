/*
 * Mirrors a Java enum of nine barcode symbology constants as a managed class derived from
 * Java.Lang.Enum. Each static property reads one constant from the Java class and wraps it,
 * ValueOf turns a constant name into its wrapper, and Values returns all of them. JNI field and
 * method IDs are resolved on first access and kept in separate static fields, one per member.
 * class_ref supplies the Java class that every one of these lookups uses.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$BarcodeSymbology", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderBarcodeSymbology : global::Java.Lang.Enum
	{
		/// <summary>
		/// Stays zero until the Code128 getter first runs. Each constant has its own cached ID, so
		/// reading one constant never resolves another.
		/// </summary>
		static IntPtr Code128_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Code128")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Code128 {
			get {
				// The first call resolves the field with the enum's type signature. Every call
				// then reads the static field and hands the local reference to GetObject, which
				// takes it over and returns the managed wrapper. The eight other constant
				// properties repeat this pattern with their own field names.
				if (Code128_jfieldId == IntPtr.Zero)
					Code128_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Code128", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, Code128_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Code39_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Code39")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Code39 {
			get {
				if (Code39_jfieldId == IntPtr.Zero)
					Code39_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Code39", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, Code39_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Code93_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Code93")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Code93 {
			get {
				if (Code93_jfieldId == IntPtr.Zero)
					Code93_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Code93", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, Code93_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr ITF_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("ITF")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Itf {
			get {
				// The JNI lookup uses the Java field name "ITF" exactly as written, while the
				// managed property is spelled Itf. The property can be renamed freely, but this
				// string must keep matching the Java field.
				if (ITF_jfieldId == IntPtr.Zero)
					ITF_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ITF", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, ITF_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr JAN13_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("JAN13")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Jan13 {
			get {
				// As with ITF, the string keeps the Java spelling "JAN13" even though the property
				// is named Jan13. A mismatch would only show up at run time, when the field lookup
				// fails on first access.
				if (JAN13_jfieldId == IntPtr.Zero)
					JAN13_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JAN13", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, JAN13_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr JAN8_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("JAN8")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Jan8 {
			get {
				if (JAN8_jfieldId == IntPtr.Zero)
					JAN8_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JAN8", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, JAN8_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr NW7_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("NW7")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Nw7 {
			get {
				if (NW7_jfieldId == IntPtr.Zero)
					NW7_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NW7", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, NW7_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr UPCA_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("UPCA")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Upca {
			get {
				if (UPCA_jfieldId == IntPtr.Zero)
					UPCA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UPCA", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, UPCA_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr UPCE_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("UPCE")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology Upce {
			get {
				if (UPCE_jfieldId == IntPtr.Zero)
					UPCE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UPCE", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.GetStaticObjectField (class_ref, UPCE_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Filled by JNIEnv.FindClass the first time class_ref is read, then reused by every field
		/// and method lookup in this class.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$BarcodeSymbology", ref java_class_handle);
			}
		}

		/// <summary>
		/// Gives the Java.Lang.Object base the Java class this wrapper stands for, taken from the
		/// cached class_ref.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Paired with ThresholdClass, this reports the managed type that corresponds to that Java
		/// class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderBarcodeSymbology); }
		}

		/// <summary>
		/// Used when a Java reference such as a fetched enum constant is wrapped; ownership of the
		/// reference follows the transfer argument.
		/// </summary>
		internal CommandBuilderBarcodeSymbology (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BarcodeSymbology']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
			// A temporary Java string is created from the managed name and passed as the single
			// argument. For example, "UPCA" yields the same constant as the Upca property, while
			// an unknown name makes the Java valueOf throw.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Runs whether or not valueOf throws, so the temporary string's local reference is
				// always released. The returned constant's reference is not affected, because
				// GetObject already took it over.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BarcodeSymbology']/method[@name='values' and count(parameter)=0]"
		[global::Android.Runtime.Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BarcodeSymbology;");
			// The Java values result is copied into a managed array typed as this class, and
			// GetArray releases the array's local reference. The array therefore holds all nine
			// constants in declaration order.
			return (Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology));
		}

	}
}
