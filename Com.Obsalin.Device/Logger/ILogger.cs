using System;

using Android.Runtime;

namespace Com.Obsalin.Device.Logger {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']"
	[Register ("com/obsalin/device/logger/Logger", "", "Com.Obsalin.Device.Logger.ILoggerInvoker")]
	public interface ILogger : IJavaObject, IDisposable {
		

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='d' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("d", "(Ljava/lang/String;Ljava/lang/String;)I", "GetD_Ljava_lang_String_Ljava_lang_String_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int D (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='d' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("d", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)I", "GetD_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int D (string p0, string p1, Java.Lang.Throwable p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='e' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("e", "(Ljava/lang/String;Ljava/lang/String;)I", "GetE_Ljava_lang_String_Ljava_lang_String_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int E (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='e' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("e", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)I", "GetE_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int E (string p0, string p1, Java.Lang.Throwable p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='i' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("i", "(Ljava/lang/String;Ljava/lang/String;)I", "GetI_Ljava_lang_String_Ljava_lang_String_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int I (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='i' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("i", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)I", "GetI_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int I (string p0, string p1, Java.Lang.Throwable p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='v' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("v", "(Ljava/lang/String;Ljava/lang/String;)I", "GetV_Ljava_lang_String_Ljava_lang_String_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int V (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='v' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("v", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)I", "GetV_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int V (string p0, string p1, Java.Lang.Throwable p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='w' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("w", "(Ljava/lang/String;Ljava/lang/String;)I", "GetW_Ljava_lang_String_Ljava_lang_String_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int W (string p0, string p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.logger']/interface[@name='Logger']/method[@name='w' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[Register ("w", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)I", "GetW_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_Handler:Com.Obsalin.Device.Logger.ILoggerInvoker, obsalin-peripherals-refresh-sdk")]
		int W (string p0, string p1, Java.Lang.Throwable p2);

	}
}
