using System;
using Android.Runtime;


namespace Com.Obsalin.Device.Peripherals
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']"
	[Register ("com/obsalin/device/peripherals/Printer", "", "Com.Obsalin.Device.Peripherals.IPrinterInvoker")]
	public interface IPrinter : IJavaObject, IDisposable
	{

		/// <summary>
		/// Read-only property bound to the Java getter hasPaper through the "()Z" signature, so
		/// each read crosses JNI and returns the device's current state rather than a cached value.
		/// The handler string names IPrinterInvoker in the obsalin-peripherals-refresh-sdk
		/// assembly; renaming either breaks the runtime lookup of the callback.
		/// </summary>
		bool HasPaper { [Register ("hasPaper", "()Z", "GetHasPaperHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='feed' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("feed", "(I)V", "GetFeed_IHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void Feed (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='print' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("print", "([B)V", "GetPrint_arrayBHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void Print (byte[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='print' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("print", "(Ljava/lang/String;)V", "GetPrint_Ljava_lang_String_Handler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void Print (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='printBarcode' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("printBarcode", "(Ljava/lang/String;ZII)V", "GetPrintBarcode_Ljava_lang_String_ZIIHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void PrintBarcode (string p0, bool p1, int p2, int p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='printImage' and count(parameter)=5 and parameter[1][@type='android.graphics.Bitmap'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[Register ("printImage", "(Landroid/graphics/Bitmap;IIII)V", "GetPrintImage_Landroid_graphics_Bitmap_IIIIHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void PrintImage (Android.Graphics.Bitmap p0, int p1, int p2, int p3, int p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setAlignment' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.Alignment']]"
		[Register ("setAlignment", "(Lcom/obsalin/device/enums/Alignment;)V", "GetSetAlignment_Lcom_obsalin_device_enums_Alignment_Handler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetAlignment (Com.Obsalin.Device.Enums.Alignment p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setBaudRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setBaudRate", "(I)V", "GetSetBaudRate_IHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetBaudRate (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setBold' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setBold", "(Z)V", "GetSetBold_ZHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetBold (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setChineseMode' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setChineseMode", "(Z)V", "GetSetChineseMode_ZHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetChineseMode (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setFontSize' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setFontSize", "(II)V", "GetSetFontSize_IIHandler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetFontSize (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setLanguage' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.Language']]"
		[Register ("setLanguage", "(Lcom/obsalin/device/enums/Language;)V", "GetSetLanguage_Lcom_obsalin_device_enums_Language_Handler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetLanguage (Com.Obsalin.Device.Enums.Language p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Printer']/method[@name='setPrinterPath' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setPrinterPath", "(Ljava/lang/String;)V", "GetSetPrinterPath_Ljava_lang_String_Handler:Com.Obsalin.Device.Peripherals.IPrinterInvoker, obsalin-peripherals-refresh-sdk")]
		void SetPrinterPath (string p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']"
	[Register ("com/obsalin/device/peripherals/Scale", "", "Com.Obsalin.Device.Peripherals.IScaleInvoker")]
	public interface IScale : IJavaObject, IDisposable
	{

		/// <summary>
		/// Bound to the Java getter getWeight with signature "()F", so the weight arrives as a
		/// 32-bit float and every read goes through JNI to the scale. Units follow whatever
		/// SetUnits last applied, and ZeroWeight changes the reference point that later reads are
		/// measured from. The handler name must keep matching IScaleInvoker in the
		/// obsalin-peripherals-refresh-sdk assembly or the binding fails at load time.
		/// </summary>
		float Weight { [Register ("getWeight", "()F", "GetGetWeightHandler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']/method[@name='clearText' and count(parameter)=0]"
		[Register ("clearText", "()V", "GetClearTextHandler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")]
		void ClearText ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']/method[@name='setEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setEnabled", "(Z)V", "GetSetEnabled_ZHandler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")]
		void SetEnabled (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']/method[@name='setText' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setText", "(Ljava/lang/String;)V", "GetSetText_Ljava_lang_String_Handler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")]
		void SetText (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']/method[@name='setUnits' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.UnitType']]"
		[Register ("setUnits", "(Lcom/obsalin/device/enums/UnitType;)V", "GetSetUnits_Lcom_obsalin_device_enums_UnitType_Handler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")]
		void SetUnits (Com.Obsalin.Device.Enums.UnitType p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='Scale']/method[@name='zeroWeight' and count(parameter)=0]"
		[Register ("zeroWeight", "()V", "GetZeroWeightHandler:Com.Obsalin.Device.Peripherals.IScaleInvoker, obsalin-peripherals-refresh-sdk")]
		void ZeroWeight ();

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='USB']"
	[Register ("com/obsalin/device/peripherals/USB", "", "Com.Obsalin.Device.Peripherals.IUSBInvoker")]
	public interface IUSB : IJavaObject, IDisposable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='USB']/method[@name='setEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setEnabled", "(Z)V", "GetSetEnabled_ZHandler:Com.Obsalin.Device.Peripherals.IUSBInvoker, obsalin-peripherals-refresh-sdk")]
		void SetEnabled (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='USB']/method[@name='setUsbOtg' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setUsbOtg", "(Z)V", "GetSetUsbOtg_ZHandler:Com.Obsalin.Device.Peripherals.IUSBInvoker, obsalin-peripherals-refresh-sdk")]
		void SetUsbOtg (bool p0);

	}
}
