/*
 * Exposes a Java enum with four constants to C# as a sealed wrapper over JNI. Each static property
 * looks up its constant's static field by name in the class found through class_ref, caches the
 * field ID in its own static IntPtr on first use, then reads the field on every call and wraps the
 * returned local reference as a managed object. ValueOf and Values reach the enum's static valueOf
 * and values methods the same way, with cached method IDs.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.LogoSize']"
	[global::Android.Runtime.Register("com/mivadex/starioextension/ICommandBuilder$LogoSize", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderLogoSize : global::Java.Lang.Enum {
		/// <summary>
		/// Zero means the ID has not been looked up yet; each getter fills its own slot on first
		/// use and never refreshes it, since a JNI field ID stays valid while the class stays
		/// loaded.
		/// </summary>
		static IntPtr DoubleHeight_jfieldId;
		static IntPtr DoubleWidth_jfieldId;
		static IntPtr DoubleWidthDoubleHeight_jfieldId;
		static IntPtr Normal_jfieldId;

		/// <summary>
		/// JNIEnv.FindClass fills this through its ref argument the first time and returns the
		/// stored handle afterwards, so the class name is searched for only once.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$LogoSize", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderLogoSize); }
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$LogoSize</java-path>
		[Register ("DoubleHeight")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderLogoSize DoubleHeight {
			get {
				// The lookup uses the name plus the JNI descriptor L<class path>; where $ marks
				// LogoSize as nested in ICommandBuilder, and a mismatch with the Java field fails
				// here at first access, not when the type loads.
				if (DoubleHeight_jfieldId == IntPtr.Zero)
					DoubleHeight_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DoubleHeight", "Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
				// GetStaticObjectField yields a local reference; TransferLocalRef lets GetObject
				// take it over and release it after wrapping, so none is left behind. Only the ID
				// is cached, so each read of DoubleHeight goes through JNI again.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderLogoSize> (JNIEnv.GetStaticObjectField (class_ref, DoubleHeight_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$LogoSize</java-path>
		[Register ("DoubleWidth")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderLogoSize DoubleWidth {
			get {
				if (DoubleWidth_jfieldId == IntPtr.Zero)
					DoubleWidth_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DoubleWidth", "Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderLogoSize> (JNIEnv.GetStaticObjectField (class_ref, DoubleWidth_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$LogoSize</java-path>
		[Register ("DoubleWidthDoubleHeight")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderLogoSize DoubleWidthDoubleHeight {
			get {
				if (DoubleWidthDoubleHeight_jfieldId == IntPtr.Zero)
					DoubleWidthDoubleHeight_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DoubleWidthDoubleHeight", "Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderLogoSize> (JNIEnv.GetStaticObjectField (class_ref, DoubleWidthDoubleHeight_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$LogoSize</java-path>
		[Register ("Normal")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderLogoSize Normal {
			get {
				if (Normal_jfieldId == IntPtr.Zero)
					Normal_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Normal", "Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderLogoSize> (JNIEnv.GetStaticObjectField (class_ref, Normal_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Runs when GetObject wraps a Java reference of this enum; transfer says who owns
		/// javaReference, and the getters pass TransferLocalRef so the wrapper takes over the local
		/// reference.
		/// </summary>
		internal CommandBuilderLogoSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.LogoSize']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderLogoSize ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
			// The Java string is a local reference this method owns, which is why the finally
			// block deletes it even when the call throws. ValueOf("Normal") passes "Normal" to the
			// enum's valueOf, which must match a constant name exactly; a name matching none makes
			// Java throw IllegalArgumentException.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderLogoSize> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.LogoSize']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderLogoSize[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$LogoSize;");
			// Java's values() returns a fresh array on each call, so changing it cannot alter the
			// constants; GetArray turns it into a managed array of this type and takes over its
			// local reference.
			return (global::Com.Mivadex.Starioextension.CommandBuilderLogoSize[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderLogoSize));
		}

	}
}
