/*
 * Declares the C# view of a Java barcode reader and of the callback that receives its scans. The
 * properties read the reader's firmware version, model name, keyboard-mode flag and Status, and
 * the methods enable it, set its trigger mode, switch keyboard mode on, beep, or send raw command
 * bytes and return the bytes that come back. Scans arrive as raw bytes through OnBarcodeRead on
 * the object passed to SetBarcodeReadCallback. The Register attributes tie each member to its Java
 * method and signature and name an Invoker type that serves Java objects implementing the
 * interface.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Peripherals {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']"
	[Register ("com/obsalin/device/peripherals/BarCodeReader", "", "Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker")]
	public interface IBarCodeReader : IJavaObject, IDisposable {
		

		/// <summary>
		/// Read-only. Each read calls the Java getFirmwareVersion method and returns its
		/// java.lang.String as a C# string.
		/// </summary>
		string FirmwareVersion {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='getFirmwareVersion' and count(parameter)=0]"
			[Register ("getFirmwareVersion", "()Ljava/lang/String;", "GetGetFirmwareVersionHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")] get;
		}


		/// <summary>
		/// Backed by Java isKbMode. SetKbMode takes no argument, so this property is the only way
		/// shown here to learn the current mode.
		/// </summary>
		bool IsKbMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='isKbMode' and count(parameter)=0]"
			[Register ("isKbMode", "()Z", "GetIsKbModeHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")] get;
		}


		/// <summary>
		/// Read-only value from the Java getModelName method, returned as a C# string.
		/// </summary>
		string ModelName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='getModelName' and count(parameter)=0]"
			[Register ("getModelName", "()Ljava/lang/String;", "GetGetModelNameHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")] get;
		}


		/// <summary>
		/// Returns a Status wrapper from Java getStatus, so compare it against Status.Enabled,
		/// Status.Disabled or Status.Unknown rather than reading raw values.
		/// </summary>
		Com.Obsalin.Device.Enums.Status Status {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='getStatus' and count(parameter)=0]"
			[Register ("getStatus", "()Lcom/obsalin/device/enums/Status;", "GetGetStatusHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='beep' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.BeepType']]"
		[Register ("beep", "(Lcom/obsalin/device/enums/BeepType;)V", "GetBeep_Lcom_obsalin_device_enums_BeepType_Handler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		void Beep (Com.Obsalin.Device.Enums.BeepType p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='sendCommand' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("sendCommand", "([B)[B", "GetSendCommand_arrayBHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		byte[] SendCommand (byte[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='setBarcodeReadCallback' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.peripherals.BarCodeReader.BarcodeReadCallback']]"
		[Register ("setBarcodeReadCallback", "(Lcom/obsalin/device/peripherals/BarCodeReader$BarcodeReadCallback;)V", "GetSetBarcodeReadCallback_Lcom_obsalin_device_peripherals_BarCodeReader_BarcodeReadCallback_Handler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		void SetBarcodeReadCallback (Com.Obsalin.Device.Peripherals.IBarCodeReaderBarcodeReadCallback p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='setEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setEnabled", "(Z)V", "GetSetEnabled_ZHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		void SetEnabled (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='setKbMode' and count(parameter)=0]"
		[Register ("setKbMode", "()V", "GetSetKbModeHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		void SetKbMode ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader']/method[@name='setTriggerMode' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.TriggerMode']]"
		[Register ("setTriggerMode", "(Lcom/obsalin/device/enums/TriggerMode;)V", "GetSetTriggerMode_Lcom_obsalin_device_enums_TriggerMode_Handler:Com.Obsalin.Device.Peripherals.IBarCodeReaderInvoker, obsalin-peripherals-refresh-sdk")]
		void SetTriggerMode (Com.Obsalin.Device.Enums.TriggerMode p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader.BarcodeReadCallback']"
	[Register ("com/obsalin/device/peripherals/BarCodeReader$BarcodeReadCallback", "", "Com.Obsalin.Device.Peripherals.IBarCodeReaderBarcodeReadCallbackInvoker")]
	public interface IBarCodeReaderBarcodeReadCallback : IJavaObject, IDisposable {
		

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='BarCodeReader.BarcodeReadCallback']/method[@name='onBarcodeRead' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("onBarcodeRead", "([B)V", "GetOnBarcodeRead_arrayBHandler:Com.Obsalin.Device.Peripherals.IBarCodeReaderBarcodeReadCallbackInvoker, obsalin-peripherals-refresh-sdk")]
		void OnBarcodeRead (byte[] p0);

	}
}
