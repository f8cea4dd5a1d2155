/*
 * Binds the Java enum ICommandBuilder.InitializationType, exposing its Command constant and the
 * static valueOf and values methods. Each call resolves the class through class_ref first, then a
 * cached field or method ID, then wraps the Java result as a managed peer of this sealed type.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	/// <summary>
	/// The registered name must equal the Java binary name, with $ for the nested type, because the
	/// runtime uses it to map Java objects of that class to this wrapper.
	/// </summary>
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$InitializationType", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderInitializationType : global::Java.Lang.Enum {


		static IntPtr Command_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InitializationType']/field[@name='Command']"
		[Register ("Command")]
		public static Com.Mivadex.Starioextension.CommandBuilderInitializationType Command {
			get {
				// The ID is looked up only while it is still zero, so the first read of Command
				// pays for GetStaticFieldID and later reads go straight to GetStaticObjectField.
				if (Command_jfieldId == IntPtr.Zero)
					Command_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Command", "Lcom/mivadex/starioextension/ICommandBuilder$InitializationType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInitializationType> (JNIEnv.GetStaticObjectField (class_ref, Command_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$InitializationType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Returning class_ref here ties the base class's bookkeeping to the same cached Java class
		/// that the static members use.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderInitializationType); }
		}

		internal CommandBuilderInitializationType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InitializationType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$InitializationType;", "")]
		public static unsafe Com.Mivadex.Starioextension.CommandBuilderInitializationType ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$InitializationType;");
			// The JValue built from native_p0 carries only the reference, so native_p0 has to stay
			// alive until CallStaticObjectMethod returns; the finally block deletes it after that
			// point.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInitializationType> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InitializationType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$InitializationType;", "")]
		public static Com.Mivadex.Starioextension.CommandBuilderInitializationType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$InitializationType;");
			// The cast is needed because GetArray returns a general Array whose element type comes
			// from the Type passed as its last argument.
			return (Com.Mivadex.Starioextension.CommandBuilderInitializationType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderInitializationType));
		}
	}
}
