/*
 * Declares the C# view of a Java motion sensor that can be switched on or off with SetEnabled and
 * whose state is read through Status.
 */
using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Peripherals {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='MotionSensor']"
	[Register ("com/obsalin/device/peripherals/MotionSensor", "", "Com.Obsalin.Device.Peripherals.IMotionSensorInvoker")]
	public interface IMotionSensor : IJavaObject, IDisposable {
		

		/// <summary>
		/// Calls Java getStatus on each read and returns a Status wrapper, so compare it with
		/// Status.Enabled, Status.Disabled or Status.Unknown.
		/// </summary>
		Com.Obsalin.Device.Enums.Status Status {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='MotionSensor']/method[@name='getStatus' and count(parameter)=0]"
			[Register ("getStatus", "()Lcom/obsalin/device/enums/Status;", "GetGetStatusHandler:Com.Obsalin.Device.Peripherals.IMotionSensorInvoker, obsalin-peripherals-refresh-sdk")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.peripherals']/interface[@name='MotionSensor']/method[@name='setEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setEnabled", "(Z)V", "GetSetEnabled_ZHandler:Com.Obsalin.Device.Peripherals.IMotionSensorInvoker, obsalin-peripherals-refresh-sdk")]
		void SetEnabled (bool p0);

	}
}
