/*
 * Mirrors a Java enum of three alignment constants as a managed class derived from Java.Lang.Enum.
 * Each static property fetches its Java constant by field name and wraps it, ValueOf finds a
 * constant by its name, and Values returns them all. Every JNI field and method ID is resolved on
 * first use and cached in its own static field. All lookups go through class_ref, which caches the
 * Java class.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$AlignmentPosition", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderAlignmentPosition : global::Java.Lang.Enum
	{
		static IntPtr Center_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Center")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition Center {
			get {
				// The field ID is looked up once using the enum's own type signature. After that,
				// each call reads the static field and passes its local reference to GetObject,
				// which takes over that reference and returns the managed wrapper. Left and Right
				// follow the same steps.
				if (Center_jfieldId == IntPtr.Zero)
					Center_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Center", "Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition> (JNIEnv.GetStaticObjectField (class_ref, Center_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Left_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Left")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition Left {
			get {
				if (Left_jfieldId == IntPtr.Zero)
					Left_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Left", "Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition> (JNIEnv.GetStaticObjectField (class_ref, Left_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}
		static IntPtr Right_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("Right")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition Right {
			get {
				if (Right_jfieldId == IntPtr.Zero)
					Right_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Right", "Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition> (JNIEnv.GetStaticObjectField (class_ref, Right_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNIEnv.FindClass fills this on the first class_ref call; the field IDs, the method IDs
		/// and ThresholdClass all resolve through it.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$AlignmentPosition", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderAlignmentPosition); }
		}

		/// <summary>
		/// This is the only constructor and it is internal, so callers get instances only by
		/// wrapping constants that already exist on the Java side.
		/// </summary>
		internal CommandBuilderAlignmentPosition (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.AlignmentPosition']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;");
			// The managed name is copied into a new Java string. The finally block deletes that
			// string's local reference whether valueOf returns or throws. A name that matches no
			// constant, such as "Middle", makes the Java valueOf throw instead of returning null.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// valueOf takes exactly one argument, so a one-element JValue array on the stack
				// is enough to pass the Java string.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.AlignmentPosition']/method[@name='values' and count(parameter)=0]"
		[global::Android.Runtime.Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$AlignmentPosition;");
			// GetArray turns the returned Java array into a managed array whose elements are
			// wrapped as this type, and it takes over the array's local reference. Java's values
			// returns the constants in the order they are declared.
			return (Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition));
		}

	}
}
