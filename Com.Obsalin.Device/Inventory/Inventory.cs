using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Inventory
{
	/// <summary>
	/// Which peripherals the device has, from DeviceManager.GetInventory. Callers check HasPrinter,
	/// HasCfd and HasCashDrawer before using the matching DeviceManager property.
	/// </summary>
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']"
	[global::Android.Runtime.Register ("com/obsalin/device/inventory/Inventory", DoNotGenerateAcw=true)]
	public sealed class Inventory : global::Java.Lang.Object {

		/// <summary>
		/// Filled in by JNIEnv.FindClass on first access and reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/obsalin/device/inventory/Inventory", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Inventory); }
		}

		internal Inventory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_hasCashDrawer;
		public unsafe bool HasCashDrawer {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']/method[@name='hasCashDrawer' and count(parameter)=0]"
			[Register ("hasCashDrawer", "()Z", "")]
			get {
				if (id_hasCashDrawer == IntPtr.Zero)
					id_hasCashDrawer = JNIEnv.GetMethodID (class_ref, "hasCashDrawer", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_hasCashDrawer);
			}
		}

		static IntPtr id_hasCfd;
		public unsafe bool HasCfd {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']/method[@name='hasCfd' and count(parameter)=0]"
			[Register ("hasCfd", "()Z", "")]
			get {
				if (id_hasCfd == IntPtr.Zero)
					id_hasCfd = JNIEnv.GetMethodID (class_ref, "hasCfd", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_hasCfd);
			}
		}

		static IntPtr id_hasPrinter;
		public unsafe bool HasPrinter {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']/method[@name='hasPrinter' and count(parameter)=0]"
			[Register ("hasPrinter", "()Z", "")]
			get {
				if (id_hasPrinter == IntPtr.Zero)
					id_hasPrinter = JNIEnv.GetMethodID (class_ref, "hasPrinter", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_hasPrinter);
			}
		}

		static IntPtr id_getPrinterConnectionType;
		public unsafe global::Com.Obsalin.Device.Enums.ConnectionType PrinterConnectionType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']/method[@name='getPrinterConnectionType' and count(parameter)=0]"
			[Register ("getPrinterConnectionType", "()Lcom/obsalin/device/enums/ConnectionType;", "")]
			get {
				if (id_getPrinterConnectionType == IntPtr.Zero)
					id_getPrinterConnectionType = JNIEnv.GetMethodID (class_ref, "getPrinterConnectionType", "()Lcom/obsalin/device/enums/ConnectionType;");
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ConnectionType> (JNIEnv.CallObjectMethod  (Handle, id_getPrinterConnectionType), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// No type for the printer's device type is bound in this folder, so it comes back as a
		/// plain Java object; callers only use its ToString().
		/// </summary>
		static IntPtr id_getPrinterDeviceType;
		public unsafe global::Java.Lang.Object PrinterDeviceType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.inventory']/class[@name='Inventory']/method[@name='getPrinterDeviceType' and count(parameter)=0]"
			[Register ("getPrinterDeviceType", "()Ljava/lang/Object;", "")]
			get {
				if (id_getPrinterDeviceType == IntPtr.Zero)
					id_getPrinterDeviceType = JNIEnv.GetMethodID (class_ref, "getPrinterDeviceType", "()Ljava/lang/Object;");
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_getPrinterDeviceType), JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
