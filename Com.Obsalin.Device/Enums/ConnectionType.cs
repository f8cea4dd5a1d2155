/*
 * Lets managed code use the Java enum ConnectionType with its constants Bluetooth, Serial and Usb.
 * Reading a constant goes from the property getter to a cached field ID, then to a static field
 * read, and ends in a new wrapper. The ID is fetched only on the first read of that property.
 * ValueOf and Values work the same way through cached static method IDs, and every member finds
 * the Java class through the shared class_ref handle.
 */
using System;
using Android.Runtime;

namespace Com.Obsalin.Device.Enums
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']"
	[global::Android.Runtime.Register ("com/obsalin/device/enums/ConnectionType", DoNotGenerateAcw=true)]
	public sealed class ConnectionType : global::Java.Lang.Enum {

		/// <summary>
		/// Static field ID for BLUETOOTH, zero until the first read of Bluetooth.
		/// </summary>
		static IntPtr BLUETOOTH_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']/field[@name='BLUETOOTH']"
		[Register ("BLUETOOTH")]
		public static global::Com.Obsalin.Device.Enums.ConnectionType Bluetooth {
			get {
				if (BLUETOOTH_jfieldId == System.IntPtr.Zero)
					BLUETOOTH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BLUETOOTH", "Lcom/obsalin/device/enums/ConnectionType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BLUETOOTH_jfieldId);
				// Ownership of the local reference passes to the returned wrapper through
				// TransferLocalRef.
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ConnectionType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr SERIAL_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']/field[@name='SERIAL']"
		[Register ("SERIAL")]
		public static global::Com.Obsalin.Device.Enums.ConnectionType Serial {
			get {
				if (SERIAL_jfieldId == System.IntPtr.Zero)
					SERIAL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SERIAL", "Lcom/obsalin/device/enums/ConnectionType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SERIAL_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ConnectionType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr USB_jfieldId;
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']/field[@name='USB']"
		[Register ("USB")]
		public static global::Com.Obsalin.Device.Enums.ConnectionType Usb {
			get {
				if (USB_jfieldId == System.IntPtr.Zero)
					USB_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "USB", "Lcom/obsalin/device/enums/ConnectionType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, USB_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ConnectionType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// Fills java_class_handle on the first lookup; all members here reuse it
				// afterwards.
				return JNIEnv.FindClass ("com/obsalin/device/enums/ConnectionType", ref java_class_handle);
			}
		}

		/// <summary>
		/// The base wrapper uses this class handle, together with ThresholdType, to know which Java
		/// class this type represents.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ConnectionType); }
		}

		/// <summary>
		/// Takes an existing reference and an ownership mode. It is internal, so code elsewhere
		/// gets instances only through the static members.
		/// </summary>
		internal ConnectionType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ConnectionType;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.ConnectionType ValueOf (string name)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/obsalin/device/enums/ConnectionType;");
			// Creates a Java string from name; its local reference is owned here and released in
			// finally.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// A single stack-allocated slot passes the string handle; it is valid only during
				// this call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// For example, "USB" returns Usb, while "Usb" or any unknown name makes the Java
				// valueOf throw.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Obsalin.Device.Enums.ConnectionType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Runs on success and on failure alike, so the string reference is never leaked.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.obsalin.device.enums']/class[@name='ConnectionType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/obsalin/device/enums/ConnectionType;", "")]
		public static unsafe global::Com.Obsalin.Device.Enums.ConnectionType[] Values ()
		{
			// The values method ID is looked up once and cached for later calls.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/obsalin/device/enums/ConnectionType;");
			try {
				// Wraps each element of the returned array as ConnectionType, in the order Java's
				// values gives them.
				return (global::Com.Obsalin.Device.Enums.ConnectionType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Obsalin.Device.Enums.ConnectionType));
			} finally {
			}
		}
	}
}
