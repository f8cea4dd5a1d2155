/*
 * Binds the Java class com/obsalin/device/DeviceManager through JNI so managed code can reach the
 * device's peripherals. GetInstance and GetInventory are static calls that take an Android
 * Context. CashDrawer, Cfd, Printer and GetPrinter(int) are instance calls on the object
 * GetInstance returns. Each member looks up its JNI method ID on first use and keeps it in a
 * static field, resolved against the class handle that class_ref caches. Each Java result is
 * wrapped through Java.Lang.Object.GetObject, and the wrapper takes over the returned local
 * reference.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device
{
	/// <summary>
	/// Entry point to the peripherals: GetInventory says which are present, GetInstance hands out
	/// the printer, customer display and cash drawer.
	/// </summary>
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']"
	[global::Android.Runtime.Register ("com/obsalin/device/DeviceManager", DoNotGenerateAcw=true)]
	public sealed class DeviceManager : global::Java.Lang.Object {

		/// <summary>
		/// Filled in by JNIEnv.FindClass on first access and reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method-ID lookup below resolves against this handle, so the Java class is looked
		/// up once and then reused for all members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/DeviceManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// managed type this binding stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DeviceManager); }
		}

		/// <summary>
		/// Internal, so callers get instances from GetInstance, whose GetObject call wraps the Java
		/// reference through this constructor.
		/// </summary>
		internal DeviceManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// IntPtr.Zero means the method ID has not been looked up yet; after the first call it is
		/// reused.
		/// </summary>
		static IntPtr id_getInventory_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getInventory' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInventory", "(Landroid/content/Context;)Lcom/obsalin/device/inventory/Inventory;", "")]
		public static unsafe global::Com.Obsalin.Device.Inventory.Inventory GetInventory (global::Android.Content.Context p0)
		{
			// A static Java method, so the ID comes from GetStaticMethodID and the call goes to
			// class_ref, not to an instance Handle.
			if (id_getInventory_Landroid_content_Context_ == IntPtr.Zero)
				id_getInventory_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "getInventory", "(Landroid/content/Context;)Lcom/obsalin/device/inventory/Inventory;");
			// The Context travels as its existing handle; the caller keeps ownership of it.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// TransferLocalRef hands the local reference returned by the call over to the wrapper,
			// so it is not left for the caller to release.
			return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Inventory.Inventory> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInventory_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_getInstance_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/obsalin/device/DeviceManager;", "")]
		public static unsafe global::Com.Obsalin.Device.DeviceManager GetInstance (global::Android.Content.Context p0)
		{
			// The same lazy lookup as GetInventory, with its own cached ID because the return type
			// in the signature differs.
			if (id_getInstance_Landroid_content_Context_ == IntPtr.Zero)
				id_getInstance_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "(Landroid/content/Context;)Lcom/obsalin/device/DeviceManager;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// The DeviceManager wrapper built here is what the instance members below are called
			// on.
			return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.DeviceManager> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInstance_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_getCashDrawer;
		public unsafe global::Com.Obsalin.Device.Peripherals.ICashDrawer CashDrawer {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getCashDrawer' and count(parameter)=0]"
			[Register ("getCashDrawer", "()Lcom/obsalin/device/peripherals/CashDrawer;", "")]
			get {
				// An instance method, so the lookup uses GetMethodID and the call uses this
				// object's Handle. Only the ID is cached; each read calls into Java again and
				// wraps a fresh reference.
				if (id_getCashDrawer == IntPtr.Zero)
					id_getCashDrawer = JNIEnv.GetMethodID (class_ref, "getCashDrawer", "()Lcom/obsalin/device/peripherals/CashDrawer;");
				// The Java signature returns the class CashDrawer, while the property is typed as
				// the ICashDrawer interface, and GetObject wraps it as that interface.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Peripherals.ICashDrawer> (JNIEnv.CallObjectMethod  (Handle, id_getCashDrawer), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getCfd;
		public unsafe global::Com.Obsalin.Device.Peripherals.ICFD Cfd {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getCfd' and count(parameter)=0]"
			[Register ("getCfd", "()Lcom/obsalin/device/peripherals/CFD;", "")]
			get {
				if (id_getCfd == IntPtr.Zero)
					id_getCfd = JNIEnv.GetMethodID (class_ref, "getCfd", "()Lcom/obsalin/device/peripherals/CFD;");
				// The Java signature returns the class CFD; GetObject wraps the result as the ICFD
				// interface.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Peripherals.ICFD> (JNIEnv.CallObjectMethod  (Handle, id_getCfd), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getPrinter;
		public unsafe global::Com.Obsalin.Device.Peripherals.IPrinter Printer {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getPrinter' and count(parameter)=0]"
			[Register ("getPrinter", "()Lcom/obsalin/device/peripherals/Printer;", "")]
			get {
				if (id_getPrinter == IntPtr.Zero)
					id_getPrinter = JNIEnv.GetMethodID (class_ref, "getPrinter", "()Lcom/obsalin/device/peripherals/Printer;");
				// This is the parameterless getPrinter; GetPrinter(int) below is a separate Java
				// overload.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Peripherals.IPrinter> (JNIEnv.CallObjectMethod  (Handle, id_getPrinter), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The printer chosen by an int argument (003 passes 9600), beside the Printer property.
		/// </summary>
		static IntPtr id_getPrinter_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device']/class[@name='DeviceManager']/method[@name='getPrinter' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getPrinter", "(I)Lcom/obsalin/device/peripherals/Printer;", "")]
		public unsafe global::Com.Obsalin.Device.Peripherals.IPrinter GetPrinter (int p0)
		{
			// The "(I)" signature selects the int overload of getPrinter, so it needs its own ID
			// field apart from id_getPrinter.
			if (id_getPrinter_I == IntPtr.Zero)
				id_getPrinter_I = JNIEnv.GetMethodID (class_ref, "getPrinter", "(I)Lcom/obsalin/device/peripherals/Printer;");
			JValue* __args = stackalloc JValue [1];
			// The int is passed by value in a single JValue on the stack.
			__args [0] = new JValue (p0);
			return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Peripherals.IPrinter> (JNIEnv.CallObjectMethod  (Handle, id_getPrinter_I, __args), JniHandleOwnership.TransferLocalRef);
		}
	}
}
