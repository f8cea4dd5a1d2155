/*
 * Binds a two-constant Java enum, No1 and No2, to C# through JNI. class_ref finds the Java class
 * once and caches its handle; each getter then caches its field ID and reads the static field on
 * every access, wrapping the result with GetObject. ValueOf maps a constant name to its wrapper
 * and Values returns all constants, each by calling the Java enum's own static method.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.PeripheralChannel']"
	[global::Android.Runtime.Register("com/mivadex/starioextension/ICommandBuilder$PeripheralChannel", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderPeripheralChannel : global::Java.Lang.Enum {
		/// <summary>
		/// Cached JNI field IDs for No1 and No2, zero until their getter first runs.
		/// </summary>
		static IntPtr No1_jfieldId;
		static IntPtr No2_jfieldId;

		/// <summary>
		/// Class handle kept by JNIEnv.FindClass; while it is non-zero, class_ref returns it
		/// without a new lookup.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$PeripheralChannel", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderPeripheralChannel); }
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$PeripheralChannel</java-path>
		[Register ("No1")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel No1 {
			get {
				// The first access resolves field No1 with this enum's descriptor; later accesses
				// go straight to reading the field.
				if (No1_jfieldId == IntPtr.Zero)
					No1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No1", "Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel> (JNIEnv.GetStaticObjectField (class_ref, No1_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <java-path>com/mivadex/starioextension/ICommandBuilder$PeripheralChannel</java-path>
		[Register ("No2")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel No2 {
			get {
				if (No2_jfieldId == IntPtr.Zero)
					No2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No2", "Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;");
				// Reading the field returns a local reference, which GetObject takes over under
				// TransferLocalRef and turns into a CommandBuilderPeripheralChannel wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel> (JNIEnv.GetStaticObjectField (class_ref, No2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Used by the binding runtime to wrap a Java reference; the body is empty because the base
		/// stores the reference according to transfer.
		/// </summary>
		internal CommandBuilderPeripheralChannel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.PeripheralChannel']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;");
			// For ValueOf("No2") the string "No2" becomes a Java local reference, valueOf returns
			// the No2 constant, and the finally block deletes the string's reference whether or
			// not the call threw.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.PeripheralChannel']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;");
			// Each call invokes values() anew and converts its Java array, so the two constants
			// come back in a fresh managed array every time.
			return (global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel));
		}
	}
}
