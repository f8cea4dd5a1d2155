/*
 * Maps a Java enum with the four constants H, L, M and Q onto a sealed C# class. Each static
 * property fetches its constant by reading a static field of the class from class_ref, after
 * caching that field's JNI ID on first access; results are wrapped by GetObject, which takes over
 * the local reference. ValueOf turns a name into a constant and Values lists them all, both by
 * calling the enum's static Java methods through cached method IDs.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeLevel']"
	[global::Android.Runtime.Register("com/mivadex/starioextension/ICommandBuilder$QrCodeLevel", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderQrCodeLevel : global::Java.Lang.Enum {
		/// <summary>
		/// Each slot holds the ID of the one-letter Java field with the same name, zero until first
		/// looked up.
		/// </summary>
		static IntPtr H_jfieldId;
		static IntPtr L_jfieldId;
		static IntPtr M_jfieldId;
		static IntPtr Q_jfieldId;

		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Every member resolves the Java class through this property, so whichever member is used
		/// first triggers the class lookup.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$QrCodeLevel", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderQrCodeLevel); }
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeLevel</java-path>
		[Register ("H")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel H {
			get {
				// The field name "H" and the descriptor both have to match the Java class; a
				// failed lookup shows up here on the first read, not when the type loads.
				if (H_jfieldId == IntPtr.Zero)
					H_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "H", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel> (JNIEnv.GetStaticObjectField (class_ref, H_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeLevel</java-path>
		[Register ("L")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel L {
			get {
				if (L_jfieldId == IntPtr.Zero)
					L_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "L", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel> (JNIEnv.GetStaticObjectField (class_ref, L_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeLevel</java-path>
		[Register ("M")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel M {
			get {
				if (M_jfieldId == IntPtr.Zero)
					M_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "M", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel> (JNIEnv.GetStaticObjectField (class_ref, M_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$QrCodeLevel</java-path>
		[Register ("Q")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel Q {
			get {
				if (Q_jfieldId == IntPtr.Zero)
					Q_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Q", "Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel> (JNIEnv.GetStaticObjectField (class_ref, Q_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Wrapper constructor for a Java reference handed over by the runtime; transfer says who
		/// owns javaReference, and the getters here pass TransferLocalRef so the wrapper takes over
		/// the local reference.
		/// </summary>
		internal CommandBuilderQrCodeLevel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeLevel']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel ValueOf (string p0)
		{
			// The descriptor says valueOf takes one java.lang.String and returns this enum; the ID
			// is cached after the first call.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
			// ValueOf("M") yields the M constant; ValueOf("m") matches no constant, since Java's
			// enum valueOf compares names exactly, and the call throws. The string's local
			// reference is deleted in finally either way.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// One JValue slot on the stack holds the single String argument for
				// CallStaticObjectMethod.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.QrCodeLevel']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$QrCodeLevel;");
			// values() yields a new Java array per call; GetArray converts it to a managed array
			// of this type and takes over the array's local reference, so each call costs a JNI
			// round trip.
			return (global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel));
		}

	}
}
