using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Peripherals {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']"
	[Register ("com/obsalin/device/peripherals/CFD", "", "Com.Obsalin.Device.Peripherals.ICFDInvoker")]
	public interface ICFD : IJavaObject, IDisposable {
		

		/// <summary>
		/// Gives the number of lines the display reports, which sets the valid range of line
		/// indexes for SetLine.
		/// </summary>
		int LineCount {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='getLineCount' and count(parameter)=0]"
			[Register ("getLineCount", "()I", "GetGetLineCountHandler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")]
		void Clear ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='setBacklight' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setBacklight", "(Z)V", "GetSetBacklight_ZHandler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")]
		void SetBacklight (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='setEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setEnabled", "(Z)V", "GetSetEnabled_ZHandler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")]
		void SetEnabled (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='setLine' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("setLine", "(ILjava/lang/String;)V", "GetSetLine_ILjava_lang_String_Handler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")]
		void SetLine (int p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CFD']/method[@name='shift' and count(parameter)=1 and parameter[1][@type='com.obsalin.device.enums.ShiftDirection']]"
		[Register ("shift", "(Lcom/obsalin/device/enums/ShiftDirection;)V", "GetShift_Lcom_obsalin_device_enums_ShiftDirection_Handler:Com.Obsalin.Device.Peripherals.ICFDInvoker, obsalin-peripherals-refresh-sdk")]
		void Shift (Com.Obsalin.Device.Enums.ShiftDirection p0);

	}
}
