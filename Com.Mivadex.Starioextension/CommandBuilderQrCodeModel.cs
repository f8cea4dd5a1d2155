/*
 * Presents a Java enum with constants No1 and No2 as a sealed C# class, fetching each constant
 * over JNI on demand. Getters cache a field ID, then read the field and wrap it; ValueOf and
 * Values call the Java enum's static methods through cached method IDs. All members share the
 * class handle that class_ref finds and keeps.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeModel']"
	[global::Android.Runtime.Register("com/mivadex/starioextension/ICommandBuilder$QrCodeModel", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderQrCodeModel : global::Java.Lang.Enum {
		/// <summary>
		/// These IDs are separate from the same-named ones in other wrappers; each class keeps its
		/// own, because a field ID belongs to the class it was looked up in.
		/// </summary>
		static IntPtr No1_jfieldId;
		static IntPtr No2_jfieldId;

		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$QrCodeModel", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reports this enum's Java class to the Java.Lang.Object base; ThresholdType below does
		/// the same for the managed type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderQrCodeModel); }
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeModel</java-path>
		[Register ("No1")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel No1 {
			get {
				if (No1_jfieldId == IntPtr.Zero)
					No1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No1", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel> (JNIEnv.GetStaticObjectField (class_ref, No1_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeModel</java-path>
		[Register ("No2")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel No2 {
			get {
				if (No2_jfieldId == IntPtr.Zero)
					No2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No2", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;");
				// Returns a wrapper for whatever the Java field holds at call time, since the
				// field is read afresh and only its ID is cached.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel> (JNIEnv.GetStaticObjectField (class_ref, No2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Called when GetObject needs a wrapper for a Java reference of this enum; the base
		/// records javaReference under the given transfer rule.
		/// </summary>
		internal CommandBuilderQrCodeModel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeModel']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;");
			// ValueOf("No1") sends "No1" to valueOf and gets the No1 constant back; the local
			// string reference is deleted in finally even if valueOf throws for an unknown name.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeModel']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$QrCodeModel;");
			// Calls values() and converts the returned Java array into a managed array of this
			// enum, taking over its local reference.
			return (global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderQrCodeModel));
		}

	}
}
