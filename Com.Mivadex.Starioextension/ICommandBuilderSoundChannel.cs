/*
 * Exposes a Java enum to C# code through JNI. Each static property and method first resolves the
 * Java class through class_ref, then looks up a JNI field or method ID on first use and caches it
 * in a static IntPtr. It then wraps the returned Java reference as a managed
 * CommandBuilderSoundChannel. The class handle and the IDs are shared by every caller. No call
 * order is required, because each member does its own lazy lookup.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.SoundChannel']"
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$SoundChannel", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderSoundChannel : global::Java.Lang.Enum {
		// The following are fields from: com.mivadex.starioextension.ICommandBuilder.SoundChannel

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.SoundChannel']/field[@name='No1']"
		[Register ("No1")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel No1 {
			get {
				// The ID is fetched only while the cache still holds IntPtr.Zero, and later reads
				// reuse the stored value.
				if (No1_jfieldId == IntPtr.Zero)
					No1_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No1", "Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;");
				// TransferLocalRef hands the local reference from GetStaticObjectField to the
				// managed wrapper, so this getter needs no DeleteLocalRef of its own.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel> (JNIEnv.GetStaticObjectField (class_ref, No1_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr No1_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.SoundChannel']/field[@name='No2']"
		[Register ("No2")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel No2 {
			get {
				if (No2_jfieldId == IntPtr.Zero)
					No2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "No2", "Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel> (JNIEnv.GetStaticObjectField (class_ref, No2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr No2_jfieldId;

		/// <summary>
		/// Passed by ref to FindClass in class_ref, which lets it store the class handle here and
		/// reuse it on later reads.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$SoundChannel", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// managed type this wrapper stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderSoundChannel); }
		}

		/// <summary>
		/// Wraps an existing Java reference, and transfer says whether the wrapper takes over that
		/// reference.
		/// </summary>
		internal CommandBuilderSoundChannel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}


		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.SoundChannel']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;");
			// Copies the managed string into a new JNI local string, which the finally block
			// deletes even if the call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// valueOf takes one argument, so a one-slot JValue buffer on the stack carries it.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderSoundChannel> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.SoundChannel']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderSoundChannel[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$SoundChannel;");
			// GetArray turns the returned Java array into a managed array of wrappers and takes
			// over the local array reference.
			return (CommandBuilderSoundChannel[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (CommandBuilderSoundChannel));
		}

	}
}
