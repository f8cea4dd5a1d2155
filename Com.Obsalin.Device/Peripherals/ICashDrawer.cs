/*
 * Declares the C# view of a Java cash drawer: Open asks the device to open the drawer, and IsOpen
 * reads whether it is open, each through the Java method named in its Register attribute.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Peripherals {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CashDrawer']"
	[Register ("com/obsalin/device/peripherals/CashDrawer", "", "Com.Obsalin.Device.Peripherals.ICashDrawerInvoker")]
	public interface ICashDrawer : IJavaObject, IDisposable {
		

		/// <summary>
		/// Each read calls Java isOpen, so the value reflects the drawer at that moment and is not
		/// cached on the C# side.
		/// </summary>
		bool IsOpen {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CashDrawer']/method[@name='isOpen' and count(parameter)=0]"
			[Register ("isOpen", "()Z", "GetIsOpenHandler:Com.Obsalin.Device.Peripherals.ICashDrawerInvoker, obsalin-peripherals-refresh-sdk")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='CashDrawer']/method[@name='open' and count(parameter)=0]"
		[Register ("open", "()V", "GetOpenHandler:Com.Obsalin.Device.Peripherals.ICashDrawerInvoker, obsalin-peripherals-refresh-sdk")]
		void Open ();

	}
}
