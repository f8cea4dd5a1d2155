/*
 * Wraps a Java enum with nine constants, ECC0 through ECC8, as a sealed C# class whose static
 * properties return those constants as managed objects. Every property and both static methods go
 * through class_ref, which finds the Java class once and keeps its handle; each member then caches
 * its own JNI field or method ID in a static IntPtr the first time it runs. Values and ValueOf
 * call the static methods Java generates for every enum, and their results come back as local
 * references that GetArray or GetObject take over.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.Pdf417Level']"
	[global::Android.Runtime.Register("com/mivadex/starioextension/ICommandBuilder$Pdf417Level", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderPdf417Level : global::Java.Lang.Enum {
		/// <summary>
		/// One cached field ID per constant, from ECC0 to ECC8; a slot stays zero until its
		/// property is first read, so constants never read cost no JNI lookup.
		/// </summary>
		static IntPtr ECC0_jfieldId;
		static IntPtr ECC1_jfieldId;
		static IntPtr ECC2_jfieldId;
		static IntPtr ECC3_jfieldId;
		static IntPtr ECC4_jfieldId;
		static IntPtr ECC5_jfieldId;
		static IntPtr ECC6_jfieldId;
		static IntPtr ECC7_jfieldId;
		static IntPtr ECC8_jfieldId;

		/// <summary>
		/// Holds the Java class handle that JNIEnv.FindClass stores on first use; all nine getters,
		/// ValueOf and Values share it, so none of them searches for the class again.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$Pdf417Level", ref java_class_handle);
			}
		}

		/// <summary>
		/// These overrides give the Java.Lang.Object base this enum's own Java class and managed
		/// type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderPdf417Level); }
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC0")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc0 {
			get {
				// The C# property is Ecc0 but the Java field is ECC0: the string passed to
				// GetStaticFieldID, not the property name, must match Java exactly, since JNI name
				// lookups are case-sensitive.
				if (ECC0_jfieldId == IntPtr.Zero)
					ECC0_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC0", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				// The field is read anew on each access; GetObject takes over the local reference
				// under TransferLocalRef, so reading Ecc0 in a loop does not pile up local
				// references.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC0_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC1")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc1 {
			get {
				if (ECC1_jfieldId == IntPtr.Zero)
					ECC1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC1", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC1_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC2")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc2 {
			get {
				if (ECC2_jfieldId == IntPtr.Zero)
					ECC2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC2", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC3")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc3 {
			get {
				if (ECC3_jfieldId == IntPtr.Zero)
					ECC3_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC3", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC3_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC4")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc4 {
			get {
				if (ECC4_jfieldId == IntPtr.Zero)
					ECC4_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC4", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC4_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC5")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc5 {
			get {
				if (ECC5_jfieldId == IntPtr.Zero)
					ECC5_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC5", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC5_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC6")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc6 {
			get {
				if (ECC6_jfieldId == IntPtr.Zero)
					ECC6_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC6", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC6_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC7")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc7 {
			get {
				if (ECC7_jfieldId == IntPtr.Zero)
					ECC7_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC7", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC7_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$Pdf417Level</java-path>
		[Register ("ECC8")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level Ecc8 {
			get {
				if (ECC8_jfieldId == IntPtr.Zero)
					ECC8_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ECC8", "Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
				// Every getter follows one pattern and differs only in its cached slot and Java
				// field name, so another constant needs its own slot, getter and matching name.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.GetStaticObjectField (class_ref, ECC8_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Invoked by the binding runtime when a Java reference to one of these constants needs a
		/// managed wrapper; the body does no check of which constant the reference holds.
		/// </summary>
		internal CommandBuilderPdf417Level (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.Pdf417Level']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level ValueOf (string p0)
		{
			// The descriptor (Ljava/lang/String;)L...Pdf417Level; names a static method that takes
			// one String and returns this enum.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
			// The argument becomes a Java string local reference; ValueOf("ECC3") returns the ECC3
			// constant, while ValueOf("Ecc3") matches nothing, because Java's valueOf compares
			// names exactly, and throws IllegalArgumentException.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// The call's result is a local reference that GetObject takes over; the
				// stack-allocated argument array needs no cleanup.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Runs whether the call returned or threw, so the string's local reference is
				// released in both cases.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached ID of the static values() method; like the field IDs, it is looked up only while
		/// zero.
		/// </summary>
		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.Pdf417Level']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$Pdf417Level;");
			// The descriptor ()[L...; marks a method with no arguments that returns an array of
			// this enum; GetArray builds a managed array in the order Java returns, which is the
			// Java declaration order and not necessarily the order of the properties here.
			return (global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderPdf417Level));
		}

	}
}
