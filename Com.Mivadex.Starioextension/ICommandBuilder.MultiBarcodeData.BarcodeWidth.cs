/*
 * Mirrors a Java enum of nine width modes, Mode1 to Mode9, as a managed class derived from
 * Java.Lang.Enum. The Java class is resolved through class_ref under the nested name
 * ICommandBuilder$BarcodeWidth. Each static property, ValueOf and Values reach Java through that
 * class. Field and method IDs are looked up on first use and cached in static fields, so later
 * calls skip the lookup.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	/// <summary>
	/// JNI lookups and type mapping use this registered Java name. It must match the Java class
	/// exactly, including the $ that separates the nested type from its outer class.
	/// </summary>
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$BarcodeWidth", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderBarcodeWidth : global::Java.Lang.Enum
	{
		/// <summary>
		/// Holds the resolved JNI field ID for Mode1 and stays zero until the getter below first
		/// runs.
		/// </summary>
		static IntPtr Mode1_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode1")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode1 {
			get {
				// The ID is looked up only while it is still zero. The signature string names the
				// enum type, so a field of any other type with the same name would not match.
				if (Mode1_jfieldId == IntPtr.Zero)
					Mode1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode1", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				// GetObject takes over the local reference returned by GetStaticObjectField and
				// yields the managed wrapper. Mode2 to Mode9 repeat these steps with their own
				// cached IDs.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode1_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode2_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode2")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode2 {
			get {
				if (Mode2_jfieldId == IntPtr.Zero)
					Mode2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode2", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode3_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode3")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode3 {
			get {
				if (Mode3_jfieldId == IntPtr.Zero)
					Mode3_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode3", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode3_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode4_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode4")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode4 {
			get {
				if (Mode4_jfieldId == IntPtr.Zero)
					Mode4_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode4", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode4_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode5_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode5")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode5 {
			get {
				if (Mode5_jfieldId == IntPtr.Zero)
					Mode5_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode5", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				// Mode5 follows the same lookup-then-read steps. Only the field name and the
				// cached ID field differ, so adding a mode means adding both.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode5_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode6_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode6")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode6 {
			get {
				if (Mode6_jfieldId == IntPtr.Zero)
					Mode6_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode6", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode6_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode7_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode7")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode7 {
			get {
				if (Mode7_jfieldId == IntPtr.Zero)
					Mode7_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode7", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode7_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode8_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode8")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode8 {
			get {
				if (Mode8_jfieldId == IntPtr.Zero)
					Mode8_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode8", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode8_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Mode9_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Mode9")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth Mode9 {
			get {
				if (Mode9_jfieldId == IntPtr.Zero)
					Mode9_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Mode9", "Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
				// Mode9 is the last constant this class exposes. A Java constant without a
				// matching property can still be reached through ValueOf or Values.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.GetStaticObjectField (class_ref, Mode9_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNIEnv.FindClass stores the class reference here on the first class_ref call. That
		/// reference then serves every later field and method lookup.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$BarcodeWidth", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reports the Java class of this wrapper to the base class, using the cached reference
		/// from class_ref.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Names the managed type that matches the class returned by ThresholdClass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderBarcodeWidth); }
		}

		/// <summary>
		/// Wraps an existing Java enum constant. Being internal, it lets callers obtain instances
		/// only through the static properties, ValueOf or Values.
		/// </summary>
		internal CommandBuilderBarcodeWidth (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BarcodeWidth']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
			// The name is copied into a new Java string. For example, "Mode3" returns the same
			// constant as the Mode3 property, and a name with no matching constant makes Java's
			// valueOf throw.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// The Java method takes one argument, so one stack-allocated JValue holding the
				// string reference is passed.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The result's local reference is handed to GetObject, which takes it over, so
				// only the argument string is left to release.
				var __rm = global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Deletes the temporary string reference even if valueOf throws, so a failed
				// lookup does not leave the reference behind.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BarcodeWidth']/method[@name='values' and count(parameter)=0]"
		[global::Android.Runtime.Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BarcodeWidth;");
			// values produces a new Java array on each call. GetArray copies it into a managed
			// array of this type and releases its local reference, so the managed array does not
			// depend on the Java array afterward.
			return (Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth));
		}

	}
}
