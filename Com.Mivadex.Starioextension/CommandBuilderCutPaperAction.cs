/*
 * Exposes the Java enum ICommandBuilder.CutPaperAction to C# as a sealed wrapper over
 * Java.Lang.Enum, reaching its four constants and its static valueOf and values methods through
 * JNI. All members share one class handle that class_ref resolves lazily. Each member also caches
 * its own JNI field or method ID in a static IntPtr that stays zero until first use. Every getter
 * or call resolves the class, then the ID, then asks the Java side for the object and wraps the
 * returned local reference as a managed peer, so no managed state holds the enum values.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	/// <summary>
	/// DoNotGenerateAcw=true keeps the build from emitting an Android callable wrapper, since this
	/// type wraps an existing Java class; the $ is the JNI spelling of a type nested inside
	/// ICommandBuilder.
	/// </summary>
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$CutPaperAction", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderCutPaperAction : global::Java.Lang.Enum {


		/// <summary>
		/// Zero means the field ID has not been looked up yet; once set, it is reused for every
		/// later read of FullCut.
		/// </summary>
		static IntPtr FullCut_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/field[@name='FullCut']"
		[Register ("FullCut")]
		public static Com.Mivadex.Starioextension.CommandBuilderCutPaperAction FullCut {
			get {
				if (FullCut_jfieldId == IntPtr.Zero)
					FullCut_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FullCut", "Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
				// GetStaticObjectField returns a fresh local reference on each access, and
				// TransferLocalRef hands it to GetObject, which takes ownership and releases it,
				// so the caller gets a wrapper without holding a JNI local reference.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderCutPaperAction> (JNIEnv.GetStaticObjectField (class_ref, FullCut_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr FullCutWithFeed_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/field[@name='FullCutWithFeed']"
		[Register ("FullCutWithFeed")]
		public static Com.Mivadex.Starioextension.CommandBuilderCutPaperAction FullCutWithFeed {
			get {
				if (FullCutWithFeed_jfieldId == IntPtr.Zero)
					FullCutWithFeed_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FullCutWithFeed", "Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderCutPaperAction> (JNIEnv.GetStaticObjectField (class_ref, FullCutWithFeed_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr PartialCut_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/field[@name='PartialCut']"
		[Register ("PartialCut")]
		public static Com.Mivadex.Starioextension.CommandBuilderCutPaperAction PartialCut {
			get {
				if (PartialCut_jfieldId == IntPtr.Zero)
					PartialCut_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PartialCut", "Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderCutPaperAction> (JNIEnv.GetStaticObjectField (class_ref, PartialCut_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr PartialCutWithFeed_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/field[@name='PartialCutWithFeed']"
		[Register ("PartialCutWithFeed")]
		public static Com.Mivadex.Starioextension.CommandBuilderCutPaperAction PartialCutWithFeed {
			get {
				if (PartialCutWithFeed_jfieldId == IntPtr.Zero)
					PartialCutWithFeed_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PartialCutWithFeed", "Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderCutPaperAction> (JNIEnv.GetStaticObjectField (class_ref, PartialCutWithFeed_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		/// <summary>
		/// FindClass with a ref argument resolves the class on the first call and stores the handle
		/// in java_class_handle, so later calls return the stored handle instead of searching
		/// again.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$CutPaperAction", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// which managed type this wrapper binds, pairing class_ref with this exact sealed type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderCutPaperAction); }
		}

		internal CommandBuilderCutPaperAction (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;", "")]
		public static unsafe Com.Mivadex.Starioextension.CommandBuilderCutPaperAction ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
			// NewString makes a Java string local reference from p0; it is deleted only in the
			// finally block, which runs after valueOf returns and also when it throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// Java's valueOf matches the constant name exactly and is case-sensitive, so
				// ValueOf("FullCut") yields the same constant as the FullCut property, while an
				// unknown name makes the Java side throw.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderCutPaperAction> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.CutPaperAction']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;", "")]
		public static Com.Mivadex.Starioextension.CommandBuilderCutPaperAction[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;");
			return (Com.Mivadex.Starioextension.CommandBuilderCutPaperAction[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderCutPaperAction));
		}
	}
}
