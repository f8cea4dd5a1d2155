using System;
using Android.Runtime;

namespace Com.Mivadex.Stario
{
	/// <summary>
	/// One printer found by StarIOPort.SearchPrinter; its PortName is what GetPort opens.
	/// </summary>
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.stario']/class[@name='PortInfo']"
	[Register ("com/mivadex/stario/PortInfo", DoNotGenerateAcw=true)]
	public class PortInfo : Java.Lang.Object {

		/// <summary>
		/// Cached class reference, filled on first use by JNIEnv.FindClass.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/stario/PortInfo", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (PortInfo); }
		}

		/// <summary>
		/// Used when wrapping the Java objects in the list SearchPrinter returns.
		/// </summary>
		protected PortInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_getPortName;
		public virtual unsafe global::System.String PortName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='PortInfo']/method[@name='getPortName' and count(parameter)=0]"
			[Register ("getPortName", "()Ljava/lang/String;", "")]
			get {
				if (id_getPortName == IntPtr.Zero)
					id_getPortName = JNIEnv.GetMethodID (class_ref, "getPortName", "()Ljava/lang/String;");
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getPortName), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPortName", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
