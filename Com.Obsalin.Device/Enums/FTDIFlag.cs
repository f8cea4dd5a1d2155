/*
 * Holds integer constants of the Java class FTDIFlag as C# consts and lets managed code create
 * instances of that class. The consts are compiled into each caller, so a change here reaches
 * callers only once they are rebuilt. Cs5, Pnone and S1 all equal 0, so a bitwise AND with any of
 * them is always 0. Only the constructor calls into Java.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/FTDIFlag", DoNotGenerateAcw=true)]
	public class FTDIFlag : global::Java.Lang.Object {
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='CS5']"
		[Register ("CS5")]
		public const int Cs5 = (int) 0;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='CS6']"
		[Register ("CS6")]
		public const int Cs6 = (int) 16;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='CS7']"
		[Register ("CS7")]
		public const int Cs7 = (int) 32;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='CS8']"
		[Register ("CS8")]
		public const int Cs8 = (int) 48;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='PEVEN']"
		[Register ("PEVEN")]
		public const int Peven = (int) 256;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='PMARK']"
		[Register ("PMARK")]
		public const int Pmark = (int) 1073742592;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='PNONE']"
		[Register ("PNONE")]
		public const int Pnone = (int) 0;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='PODD']"
		[Register ("PODD")]
		public const int Podd = (int) 768;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='PSPACE']"
		[Register ("PSPACE")]
		public const int Pspace = (int) 1073742080;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='S1']"
		[Register ("S1")]
		public const int S1 = (int) 0;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/field[@name='S2']"
		[Register ("S2")]
		public const int S2 = (int) 64;

		internal static IntPtr java_class_handle;
		/// <summary>
		/// Declared new to hide the base class's class_ref; FindClass caches the handle in
		/// java_class_handle.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/enums/FTDIFlag", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (FTDIFlag); }
		}

		/// <summary>
		/// Wraps an existing Java reference; it is protected so subclasses can pass it through.
		/// </summary>
		protected FTDIFlag (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Constructor method ID, zero until the first direct FTDIFlag is built.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='FTDIFlag']/constructor[@name='FTDIFlag' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public FTDIFlag () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so nothing more is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass needs the Java class registered for that subclass, so
				// creation goes by its type and the ()V signature instead of the cached ID.
				if (GetType () != typeof (FTDIFlag)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Only the direct FTDIFlag case reaches here; the <init> method ID is looked up
				// once and reused.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				// Finishing after SetHandle runs the Java constructor on the object the handle now
				// refers to.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}
	}
}
