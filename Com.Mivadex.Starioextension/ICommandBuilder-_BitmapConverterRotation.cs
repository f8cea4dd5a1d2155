/*
 * Exposes a Java enum of bitmap rotation choices to .NET, so C# code can read its four constants
 * and call its static valueOf and values methods through JNI. Every member goes through class_ref,
 * which resolves the Java class and keeps its handle in java_class_handle. Each constant and
 * method then stores its own JNI field or method ID in a static IntPtr the first time it is used.
 * Java references that come back are passed to GetObject or GetArray with TransferLocalRef, so the
 * managed side takes over each local reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath enum reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BitmapConverterRotation']"
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderBitmapConverterRotation : global::Java.Lang.Enum {


		/// <summary>
		/// Stays zero until Left90 is first read. It then holds the JNI field ID, which remains
		/// valid while the class is loaded, so later reads skip the lookup.
		/// </summary>
		static IntPtr Left90_jfieldId;

		[Register ("Left90")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation Left90 {
			get {
				if (Left90_jfieldId == IntPtr.Zero)
					Left90_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Left90", "Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
				// The static field is fetched again on every read. TransferLocalRef lets GetObject
				// take ownership of the returned local reference, so nothing here deletes it.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation> (JNIEnv.GetStaticObjectField (class_ref, Left90_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Works the same way as Left90_jfieldId, for the Normal constant.
		/// </summary>
		static IntPtr Normal_jfieldId;

		[Register ("Normal")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation Normal {
			get {
				if (Normal_jfieldId == IntPtr.Zero)
					Normal_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Normal", "Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation> (JNIEnv.GetStaticObjectField (class_ref, Normal_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Lazy field-ID cache for Right90, filled on first access.
		/// </summary>
		static IntPtr Right90_jfieldId;

		[Register ("Right90")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation Right90 {
			get {
				if (Right90_jfieldId == IntPtr.Zero)
					Right90_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Right90", "Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation> (JNIEnv.GetStaticObjectField (class_ref, Right90_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Lazy field-ID cache for Rotate180, filled on first access.
		/// </summary>
		static IntPtr Rotate180_jfieldId;

		[Register ("Rotate180")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation Rotate180 {
			get {
				if (Rotate180_jfieldId == IntPtr.Zero)
					Rotate180_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Rotate180", "Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation> (JNIEnv.GetStaticObjectField (class_ref, Rotate180_jfieldId), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// JNIEnv.FindClass fills this through its ref argument, so the class lookup is not
		/// repeated each time class_ref is read.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reports to the Java.Lang.Object base which Java class this binding maps.
		/// </summary>
		protected override IntPtr ThresholdClass {
				get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderBitmapConverterRotation); }
		}

		/// <summary>
		/// Handle constructor used when wrapping an existing Java enum instance. The transfer value
		/// says whether the wrapper owns the passed reference.
		/// </summary>
		internal CommandBuilderBitmapConverterRotation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BitmapConverterRotation']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation ValueOf (string? p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
			// Creates a Java string local reference from the .NET string. The finally block
			// deletes it whether or not valueOf throws, so repeated calls do not pile up local
			// references.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// A single JValue slot on the stack carries the one argument for the static call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm!;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.BitmapConverterRotation']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation;");
			// values returns a local reference to a Java array. GetArray converts it into a
			// managed array of wrappers, and the cast restores the element type from the untyped
			// Array it returns.
			return (global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation));
		}

	}
}
