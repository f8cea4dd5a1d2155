using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Peripherals {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']"
	[Register ("com/obsalin/device/peripherals/FTDI", "", "Com.Obsalin.Device.Peripherals.IFTDIInvoker")]
	public interface IFTDI : IJavaObject, IDisposable {
		

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']/method[@name='close' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("close", "(I)V", "GetClose_IHandler:Com.Obsalin.Device.Peripherals.IFTDIInvoker, obsalin-peripherals-refresh-sdk")]
		void Close (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']/method[@name='getDevicesList' and count(parameter)=0]"
		[Register ("getDevicesList", "()[Ljava/lang/String;", "GetGetDevicesListHandler:Com.Obsalin.Device.Peripherals.IFTDIInvoker, obsalin-peripherals-refresh-sdk")]
		string[] GetDevicesList ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']/method[@name='open' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("open", "(Ljava/lang/String;II)I", "GetOpen_Ljava_lang_String_IIHandler:Com.Obsalin.Device.Peripherals.IFTDIInvoker, obsalin-peripherals-refresh-sdk")]
		int Open (string p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']/method[@name='read' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='byte[]']]"
		[Register ("read", "(I[B)I", "GetRead_IarrayBHandler:Com.Obsalin.Device.Peripherals.IFTDIInvoker, obsalin-peripherals-refresh-sdk")]
		int Read (int p0, byte[] p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='FTDI']/method[@name='write' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='byte[]'] and parameter[3][@type='int']]"
		[Register ("write", "(I[BI)V", "GetWrite_IarrayBIHandler:Com.Obsalin.Device.Peripherals.IFTDIInvoker, obsalin-peripherals-refresh-sdk")]
		void Write (int p0, byte[] p1, int p2);

	}
}
