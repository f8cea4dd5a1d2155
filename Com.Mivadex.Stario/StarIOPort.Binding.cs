/*
 * Exposes a Java port class and its three nested Java enums to C# through JNI. For calls from C#
 * into Java, a class reference and method or field IDs are looked up once and cached in static
 * fields. Arguments are then marshalled into JValue slots, the Java method is invoked, and results
 * are converted back, with temporary local references deleted afterwards. Calls from Java into C#
 * go the other way: each abstract member's Register attribute names a handler method that lazily
 * builds a delegate over a static n_ callback. That callback finds the managed peer of the Java
 * object and forwards the call to the C# override. Static members need no instance, while abstract
 * members must be implemented by a subclass.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Stario
{
	[Register ("com/mivadex/stario/StarIOPort", DoNotGenerateAcw=true)]
	public abstract partial class StarIOPort : Java.Lang.Object {

		/// <summary>
		/// Holds the cached JNI class reference that class_ref fills in on first use. It stays zero
		/// until then, so read the class through class_ref rather than through this field.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Passes the handle field by ref, so the first call resolves the Java class by its
		/// slash-separated name and stores the result. Later calls return the stored handle without
		/// another lookup.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/stario/StarIOPort", ref java_class_handle);
			}
		}

		/// <summary>
		/// Used by the instance getters on their nonvirtual path: when the runtime type is not
		/// ThresholdType, the Java method is looked up and invoked on this class rather than
		/// dispatched virtually.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared against GetType() in the instance getters. A C# subclass fails the comparison
		/// and takes the nonvirtual path, so the call reaches the Java implementation of this class
		/// instead of being routed back into the subclass's override.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (StarIOPort); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer tells the base class whether this wrapper takes
		/// over the given reference or leaves it with the caller.
		/// </summary>
		protected StarIOPort (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Caches the ID of the Java no-argument constructor, looked up only on the path where the
		/// runtime type is exactly this class.
		/// </summary>
		static IntPtr id_ctor;
		[Register (".ctor", "()V", "")]
		public StarIOPort () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already present means a Java object already exists for this wrapper, so no
			// new Java instance is created.
			if (Handle != IntPtr.Zero)
				return;

			// For a C# subclass, the Java object must be an instance of that subclass's own Java
			// type, so creation goes through the managed Type and the ()V signature rather than
			// through class_ref.
			if (GetType () != typeof (StarIOPort)) {
				SetHandle (
						Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new Android.Runtime.JValue[0]),
						JniHandleOwnership.TransferLocalRef);
				// Creation is split in two. The start step's local reference is first handed to
				// SetHandle, so the wrapper owns it, and only then does the finish step run the
				// Java constructor on that handle. This way any callback into C# during
				// construction can already find this peer.
				Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			// Reached only when GetType() is exactly StarIOPort; the constructor ID is looked up
			// once and then reused.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// Same attach-then-construct order as above, but against the cached class reference
			// and constructor ID.
			SetHandle (
					Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new Android.Runtime.JValue [0]),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// Caches the delegate that Java's getDipSwitchInformation is bound to; it is built once
		/// and shared by every instance.
		/// </summary>
		static Delegate cb_getDipSwitchInformation;
		#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on the DipSwitchInformation getter in the other part of
		/// this partial class. The runtime calls it when binding that Java method to managed code
		/// for a subclass, and it wraps the n_ callback in a delegate that can be invoked from
		/// Java.
		/// </summary>
		static Delegate GetGetDipSwitchInformationHandler ()
		{
			if (cb_getDipSwitchInformation == null)
				cb_getDipSwitchInformation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDipSwitchInformation);
			return cb_getDipSwitchInformation;
		}

		static IntPtr n_GetDipSwitchInformation (IntPtr jnienv, IntPtr native__this)
		{
			// Runs when Java calls getDipSwitchInformation. DoNotTransfer finds the managed peer
			// without taking ownership of native__this, which belongs to the JNI call.
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed dictionary into a Java map local reference, which Java receives
			// as the return value.
			return JavaDictionary<string, Java.Lang.Boolean>.ToLocalJniHandle (__this.DipSwitchInformation);
		}
#pragma warning restore 0169

		static Delegate cb_getFirmwareInformation;
#pragma warning disable 0169
		static Delegate GetGetFirmwareInformationHandler ()
		{
			if (cb_getFirmwareInformation == null)
				cb_getFirmwareInformation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFirmwareInformation);
			return cb_getFirmwareInformation;
		}

		static IntPtr n_GetFirmwareInformation (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Same pattern as n_GetDipSwitchInformation, but the values are strings, so the
			// dictionary is marshalled as a Java map of string to string.
			return JavaDictionary<string, string>.ToLocalJniHandle (__this.FirmwareInformation);
		}
#pragma warning restore 0169

		static Delegate cb_getPortName;
#pragma warning disable 0169
		static Delegate GetGetPortNameHandler ()
		{
			if (cb_getPortName == null)
				cb_getPortName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPortName);
			return cb_getPortName;
		}

		static IntPtr n_GetPortName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Creates a Java string from the managed PortName; that local reference is what Java
			// receives.
			return JNIEnv.NewString (__this.PortName);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID of the Java getter, used only on the virtual call path below.
		/// </summary>
		static IntPtr id_getPortName;
		public virtual unsafe global::System.String PortName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='getPortName' and count(parameter)=0]"
			[Register ("getPortName", "()Ljava/lang/String;", "GetGetPortNameHandler")]
			get {
				if (id_getPortName == IntPtr.Zero)
					id_getPortName = JNIEnv.GetMethodID (class_ref, "getPortName", "()Ljava/lang/String;");
				// Exact-type instances call Java virtually through the cached ID. Subclass
				// instances call this class's Java implementation nonvirtually, looking up the ID
				// on ThresholdClass at each call. In both cases TransferLocalRef lets GetString
				// release the returned local reference after copying it into a .NET string.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getPortName), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPortName", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getPortSettings;
#pragma warning disable 0169
		static Delegate GetGetPortSettingsHandler ()
		{
			if (cb_getPortSettings == null)
				cb_getPortSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPortSettings);
			return cb_getPortSettings;
		}

		static IntPtr n_GetPortSettings (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Mirror of n_GetPortName for PortSettings: the managed string becomes a new Java
			// string returned to the caller.
			return JNIEnv.NewString (__this.PortSettings);
		}
#pragma warning restore 0169

		static IntPtr id_getPortSettings;
		public virtual unsafe global::System.String PortSettings {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='getPortSettings' and count(parameter)=0]"
			[Register ("getPortSettings", "()Ljava/lang/String;", "GetGetPortSettingsHandler")]
			get {
				if (id_getPortSettings == IntPtr.Zero)
					id_getPortSettings = JNIEnv.GetMethodID (class_ref, "getPortSettings", "()Ljava/lang/String;");
				// Same virtual and nonvirtual split as PortName, with its own cached method ID.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getPortSettings), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getPortSettings", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getStarIOVersion;
		public static unsafe global::System.String StarIOVersion {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='getStarIOVersion' and count(parameter)=0]"
			[Register ("getStarIOVersion", "()Ljava/lang/String;", "GetGetStarIOVersionHandler")]
			get {
				// A static Java method has no receiver to dispatch on, so the ID comes from
				// GetStaticMethodID and no ThresholdType check is made.
				if (id_getStarIOVersion == IntPtr.Zero)
					id_getStarIOVersion = JNIEnv.GetStaticMethodID (class_ref, "getStarIOVersion", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallStaticObjectMethod  (class_ref, id_getStarIOVersion), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_InterruptOpen;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='InterruptOpen' and count(parameter)=0]"
		[Register ("InterruptOpen", "()V", "")]
		public static unsafe void InterruptOpen ()
		{
			// Static, with no arguments and no result, so the call needs no JValue array and
			// leaves no local references to release.
			if (id_InterruptOpen == IntPtr.Zero)
				id_InterruptOpen = JNIEnv.GetStaticMethodID (class_ref, "InterruptOpen", "()V");
			JNIEnv.CallStaticVoidMethod  (class_ref, id_InterruptOpen);
		}

		static Delegate cb_beginCheckedBlock;
#pragma warning disable 0169
		static Delegate GetBeginCheckedBlockHandler ()
		{
			if (cb_beginCheckedBlock == null)
				cb_beginCheckedBlock = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_BeginCheckedBlock);
			return cb_beginCheckedBlock;
		}

		static IntPtr n_BeginCheckedBlock (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java receives a local reference to the status object returned by the managed
			// BeginCheckedBlock override.
			return JNIEnv.ToLocalJniHandle (__this.BeginCheckedBlock ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='beginCheckedBlock' and count(parameter)=0]"
		[Register ("beginCheckedBlock", "()Lcom/mivadex/stario/StarPrinterStatus;", "GetBeginCheckedBlockHandler")]
		public abstract global::Com.Mivadex.Stario.StarPrinterStatus BeginCheckedBlock ();

		static Delegate cb_closeNative;
#pragma warning disable 0169
		static Delegate GetCloseNativeHandler ()
		{
			if (cb_closeNative == null)
				cb_closeNative = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CloseNative);
			return cb_closeNative;
		}

		static void n_CloseNative (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// CloseNative is protected, so this callback is the route by which Java invokes the
			// subclass's close logic; there is no result to marshal.
			__this.CloseNative ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='closeNative' and count(parameter)=0]"
		[Register ("closeNative", "()V", "GetCloseNativeHandler")]
		protected abstract void CloseNative ();

		/// <summary>
		/// The field name encodes the parameter types, which keeps IDs of same-named Java overloads
		/// apart, as with the two GetPort IDs below.
		/// </summary>
		static IntPtr id_compressRasterData_IIarrayBLjava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='compressRasterData' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='byte[]'] and parameter[4][@type='java.lang.String']]"
		[Register ("compressRasterData", "(II[BLjava/lang/String;)[B", "")]
		public static unsafe byte[] CompressRasterData (int p0, int p1, byte[] p2, string p3)
		{
			if (id_compressRasterData_IIarrayBLjava_lang_String_ == IntPtr.Zero)
				id_compressRasterData_IIarrayBLjava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "compressRasterData", "(II[BLjava/lang/String;)[B");
			// Both Java-side arguments are created before the try block, so the finally block can
			// release them however the call ends.
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			try {
				// Slots follow the JNI signature (II[BLjava/lang/String;): two ints, then the byte
				// array, then the string. Reordering them would pass values to the wrong Java
				// parameters.
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (native_p2);
				__args [3] = new JValue (native_p3);
				// GetArray copies the returned Java byte array into a new .NET byte[], and
				// TransferLocalRef releases the returned local reference.
				var __rsval = (byte[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_compressRasterData_IIarrayBLjava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (byte));
				return __rsval;
			} finally {
				// Copies the Java array back into p2, so any change Java made to its input is
				// visible to the caller. This must run before the local reference is deleted, and
				// both steps are skipped when p2 is null.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				// Runs even if the call throws, so the string's local reference is always
				// released.
				JNIEnv.DeleteLocalRef (native_p3);
			}
		}

		static Delegate cb_endCheckedBlock;
#pragma warning disable 0169
		static Delegate GetEndCheckedBlockHandler ()
		{
			if (cb_endCheckedBlock == null)
				cb_endCheckedBlock = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_EndCheckedBlock);
			return cb_endCheckedBlock;
		}

		static IntPtr n_EndCheckedBlock (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Mirror of n_BeginCheckedBlock for endCheckedBlock: the override's status object is
			// returned to Java as a local reference.
			return JNIEnv.ToLocalJniHandle (__this.EndCheckedBlock ());
		}
#pragma warning restore 0169

		[Register ("endCheckedBlock", "()Lcom/mivadex/stario/StarPrinterStatus;", "GetEndCheckedBlockHandler")]
		public abstract global::Com.Mivadex.Stario.StarPrinterStatus EndCheckedBlock ();

		static IntPtr id_generateBitImageCommand_IIarrayBLjava_lang_String_;
		/// <summary>
		/// Marked obsolete, so callers get a compiler warning. Otherwise it marshals its arguments,
		/// copies p2 back and releases references exactly as CompressRasterData does.
		/// </summary>
		[global::System.ObsoleteAttribute (@"deprecated")]
		[Register ("generateBitImageCommand", "(II[BLjava/lang/String;)[B", "")]
		public static unsafe byte[] GenerateBitImageCommand (int p0, int p1, byte[] p2, string p3)
		{
			if (id_generateBitImageCommand_IIarrayBLjava_lang_String_ == IntPtr.Zero)
				id_generateBitImageCommand_IIarrayBLjava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "generateBitImageCommand", "(II[BLjava/lang/String;)[B");
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			try {
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (native_p2);
				__args [3] = new JValue (native_p3);
				var __rsval = (byte[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_generateBitImageCommand_IIarrayBLjava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (byte));
				return __rsval;
			} finally {
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				JNIEnv.DeleteLocalRef (native_p3);
			}
		}

		static IntPtr id_getPort_Ljava_lang_String_Ljava_lang_String_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='getPort' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int']]"
		[Register ("getPort", "(Ljava/lang/String;Ljava/lang/String;I)Lcom/mivadex/stario/StarIOPort;", "")]
		public static unsafe global::Com.Mivadex.Stario.StarIOPort GetPort (string p0, string p1, int p2)
		{
			if (id_getPort_Ljava_lang_String_Ljava_lang_String_I == IntPtr.Zero)
				id_getPort_Ljava_lang_String_Ljava_lang_String_I = JNIEnv.GetStaticMethodID (class_ref, "getPort", "(Ljava/lang/String;Ljava/lang/String;I)Lcom/mivadex/stario/StarIOPort;");
			// Both strings become Java local references before the try, so the finally block
			// releases them; p2 is an int and goes by value.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				// GetObject with TransferLocalRef wraps the returned Java port and takes over its
				// local reference. Because StarIOPort is abstract, the wrapper is necessarily an
				// instance of a non-abstract derived type.
				var __rsval = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPort_Ljava_lang_String_Ljava_lang_String_I, __args), JniHandleOwnership.TransferLocalRef);
				return __rsval;
			} finally {
				// Only the argument strings are released here; the result's reference now belongs
				// to the returned wrapper.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static IntPtr id_getPort_Ljava_lang_String_Ljava_lang_String_ILandroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='getPort' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='int'] and parameter[4][@type='android.content.Context']]"
		[Register ("getPort", "(Ljava/lang/String;Ljava/lang/String;ILandroid/content/Context;)Lcom/mivadex/stario/StarIOPort;", "")]
		public static unsafe global::Com.Mivadex.Stario.StarIOPort GetPort (string p0, string p1, int p2, global::Android.Content.Context p3)
		{
			if (id_getPort_Ljava_lang_String_Ljava_lang_String_ILandroid_content_Context_ == IntPtr.Zero)
				id_getPort_Ljava_lang_String_Ljava_lang_String_ILandroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "getPort", "(Ljava/lang/String;Ljava/lang/String;ILandroid/content/Context;)Lcom/mivadex/stario/StarIOPort;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				// The Context goes straight into a JValue through its existing Java handle. No
				// local reference is made for it, so the finally block releases only the two
				// strings.
				__args [3] = new JValue (p3);
				var __rsval = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getPort_Ljava_lang_String_Ljava_lang_String_ILandroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
				return __rsval;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static Delegate cb_readPort_arrayBII;
#pragma warning disable 0169
		static Delegate GetReadPort_arrayBIIHandler ()
		{
			if (cb_readPort_arrayBII == null)
				cb_readPort_arrayBII = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, int, int>) n_ReadPort_arrayBII);
			return cb_readPort_arrayBII;
		}

		static int n_ReadPort_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Copies the Java array into a new .NET array before the override runs; DoNotTransfer
			// leaves the argument reference with the JNI call.
			byte[] p0 = (byte[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
			var __ret = __this.ReadPort (p0, p1, p2);
			// Writes the managed array back into the Java array, so bytes the override stored in
			// p0 reach the Java caller. Without this copy, the read data would exist only in the
			// managed copy. The copy is skipped when p0 is null.
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='readPort' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("readPort", "([BII)I", "GetReadPort_arrayBIIHandler")]
		public abstract int ReadPort (byte[] p0, int p1, int p2);

		static IntPtr id_releasePort_Lcom_mivadex_stario_StarIOPort_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='releasePort' and count(parameter)=1 and parameter[1][@type='com.mivadex.stario.StarIOPort']]"
		[Register ("releasePort", "(Lcom/mivadex/stario/StarIOPort;)V", "")]
		public static unsafe void ReleasePort (global::Com.Mivadex.Stario.StarIOPort p0)
		{
			if (id_releasePort_Lcom_mivadex_stario_StarIOPort_ == IntPtr.Zero)
				id_releasePort_Lcom_mivadex_stario_StarIOPort_ = JNIEnv.GetStaticMethodID (class_ref, "releasePort", "(Lcom/mivadex/stario/StarIOPort;)V");
			// One JValue slot carries the port's Java handle. Nothing is created locally, so no
			// finally block is needed.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_releasePort_Lcom_mivadex_stario_StarIOPort_, __args);
		}

		static Delegate cb_retreiveStatus;
#pragma warning disable 0169
		static Delegate GetRetreiveStatusHandler ()
		{
			if (cb_retreiveStatus == null)
				cb_retreiveStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_RetreiveStatus);
			return cb_retreiveStatus;
		}

		static IntPtr n_RetreiveStatus (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The status object produced by the managed override is returned to Java as a local
			// reference.
			return JNIEnv.ToLocalJniHandle (__this.RetreiveStatus ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='retreiveStatus' and count(parameter)=0]"
		[Register ("retreiveStatus", "()Lcom/mivadex/stario/StarPrinterStatus;", "GetRetreiveStatusHandler")]
		public abstract global::Com.Mivadex.Stario.StarPrinterStatus RetreiveStatus ();

		static IntPtr id_searchPrinter_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='searchPrinter' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("searchPrinter", "(Ljava/lang/String;)Ljava/util/ArrayList;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Mivadex.Stario.PortInfo> SearchPrinter (string p0)
		{
			if (id_searchPrinter_Ljava_lang_String_ == IntPtr.Zero)
				id_searchPrinter_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "searchPrinter", "(Ljava/lang/String;)Ljava/util/ArrayList;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// Wraps the Java ArrayList result as an IList of PortInfo, with TransferLocalRef
				// giving the wrapper ownership of the returned reference.
				var __rsval = global::Android.Runtime.JavaList<global::Com.Mivadex.Stario.PortInfo>.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_searchPrinter_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rsval;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_searchPrinter_Ljava_lang_String_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='searchPrinter' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='android.content.Context']]"
		[Register ("searchPrinter", "(Ljava/lang/String;Landroid/content/Context;)Ljava/util/ArrayList;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Com.Mivadex.Stario.PortInfo> SearchPrinter (string p0, global::Android.Content.Context p1)
		{
			if (id_searchPrinter_Ljava_lang_String_Landroid_content_Context_ == IntPtr.Zero)
				id_searchPrinter_Ljava_lang_String_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "searchPrinter", "(Ljava/lang/String;Landroid/content/Context;)Ljava/util/ArrayList;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				// The Context goes in by its handle, so only the query string needs releasing
				// afterwards.
				__args [1] = new JValue (p1);
				var __rsval = global::Android.Runtime.JavaList<global::Com.Mivadex.Stario.PortInfo>.FromJniHandle (JNIEnv.CallStaticObjectMethod  (class_ref, id_searchPrinter_Ljava_lang_String_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
				return __rsval;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate cb_setEndCheckedBlockTimeoutMillis_I;
#pragma warning disable 0169
		static Delegate GetSetEndCheckedBlockTimeoutMillis_IHandler ()
		{
			if (cb_setEndCheckedBlockTimeoutMillis_I == null)
				cb_setEndCheckedBlockTimeoutMillis_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetEndCheckedBlockTimeoutMillis_I);
			return cb_setEndCheckedBlockTimeoutMillis_I;
		}

		static void n_SetEndCheckedBlockTimeoutMillis_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards the int unchanged to the managed override; it arrives by value, so no
			// conversion or cleanup is needed.
			__this.SetEndCheckedBlockTimeoutMillis (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='setEndCheckedBlockTimeoutMillis' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setEndCheckedBlockTimeoutMillis", "(I)V", "GetSetEndCheckedBlockTimeoutMillis_IHandler")]
		public abstract void SetEndCheckedBlockTimeoutMillis (int p0);

		static Delegate cb_writePort_arrayBII;
#pragma warning disable 0169
		static Delegate GetWritePort_arrayBIIHandler ()
		{
			if (cb_writePort_arrayBII == null)
				cb_writePort_arrayBII = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, int>) n_WritePort_arrayBII);
			return cb_writePort_arrayBII;
		}

		static void n_WritePort_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			var __this = Java.Lang.Object.GetObject<Com.Mivadex.Stario.StarIOPort> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] p0 = (byte[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.WritePort (p0, p1, p2);
			// Copies p0 back after the override runs, so any in-place change the managed WritePort
			// makes to the buffer is mirrored in the Java array.
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort']/method[@name='writePort' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("writePort", "([BII)V", "GetWritePort_arrayBIIHandler")]
		public abstract void WritePort (byte[] p0, int p1, int p2);

		// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort$DeviceType']"
		[Register ("com/mivadex/stario/StarIOPort$DeviceType", DoNotGenerateAcw=true)]
		public sealed class DeviceType : global::Java.Lang.Enum {

			/// <summary>
			/// Caches the JNI field ID of the DESKTOP enum constant, resolved on first access.
			/// </summary>
			static IntPtr DESKTOP_jfieldId;
			[Register ("DESKTOP")]
			public static global::Com.Mivadex.Stario.StarIOPort.DeviceType Desktop {
				get {
					if (DESKTOP_jfieldId == IntPtr.Zero)
						DESKTOP_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DESKTOP", "Lcom/mivadex/stario/StarIOPort$DeviceType;");
					// The class_ref here is the nested class's own member, which hides the outer
					// StarIOPort one, so the field is resolved on the DeviceType class. Each
					// access reads the static field again and wraps it, taking over the local
					// reference.
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.DeviceType> (JNIEnv.GetStaticObjectField (class_ref, DESKTOP_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr DKAIRCASH_jfieldId;
			[Register ("DKAIRCASH")]
			public static global::Com.Mivadex.Stario.StarIOPort.DeviceType Dkaircash {
				get {
					if (DKAIRCASH_jfieldId == IntPtr.Zero)
						DKAIRCASH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DKAIRCASH", "Lcom/mivadex/stario/StarIOPort$DeviceType;");
					// Same lazy ID lookup and read as Desktop, for the DKAIRCASH constant.
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.DeviceType> (JNIEnv.GetStaticObjectField (class_ref, DKAIRCASH_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr MPOP_jfieldId;
			[Register ("MPOP")]
			public static global::Com.Mivadex.Stario.StarIOPort.DeviceType Mpop {
				get {
					if (MPOP_jfieldId == IntPtr.Zero)
						MPOP_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "MPOP", "Lcom/mivadex/stario/StarIOPort$DeviceType;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.DeviceType> (JNIEnv.GetStaticObjectField (class_ref, MPOP_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr PORTABLE_jfieldId;
			[Register ("PORTABLE")]
			public static global::Com.Mivadex.Stario.StarIOPort.DeviceType Portable {
				get {
					if (PORTABLE_jfieldId == IntPtr.Zero)
						PORTABLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PORTABLE", "Lcom/mivadex/stario/StarIOPort$DeviceType;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.DeviceType> (JNIEnv.GetStaticObjectField (class_ref, PORTABLE_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// A separate handle cache for the DeviceType Java class, independent of the outer
			/// class's field of the same name.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// The $ in the name is JNI's notation for a class nested inside StarIOPort.
					return JNIEnv.FindClass ("com/mivadex/stario/StarIOPort$DeviceType", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DeviceType); }
			}

			/// <summary>
			/// Internal, so only this assembly can wrap an enum constant; other code obtains values
			/// through the static properties.
			/// </summary>
			internal DeviceType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort$EmulationType']"
		[Register ("com/mivadex/stario/StarIOPort$EmulationType", DoNotGenerateAcw=true)]
		public sealed class EmulationType : global::Java.Lang.Enum {


			/// <summary>
			/// Field ID for ESCPOS, resolved lazily against the EmulationType class through the
			/// class_ref declared below.
			/// </summary>
			static IntPtr ESCPOS_jfieldId;
			[Register ("ESCPOS")]
			public static global::Com.Mivadex.Stario.StarIOPort.EmulationType Escpos {
				get {
					if (ESCPOS_jfieldId == IntPtr.Zero)
						ESCPOS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ESCPOS", "Lcom/mivadex/stario/StarIOPort$EmulationType;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.EmulationType> (JNIEnv.GetStaticObjectField (class_ref, ESCPOS_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr STAR_jfieldId;
			[Register ("STAR")]
			public static global::Com.Mivadex.Stario.StarIOPort.EmulationType Star {
				get {
					if (STAR_jfieldId == IntPtr.Zero)
						STAR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STAR", "Lcom/mivadex/stario/StarIOPort$EmulationType;");
					// Same lazy lookup as Escpos; each read returns a wrapper for the STAR
					// constant.
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.EmulationType> (JNIEnv.GetStaticObjectField (class_ref, STAR_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// Resolves and caches the EmulationType Java class, following the same pattern
					// as DeviceType.
					return JNIEnv.FindClass ("com/mivadex/stario/StarIOPort$EmulationType", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (EmulationType); }
			}

			/// <summary>
			/// Internal constructor, so values come only from the Escpos and Star properties.
			/// </summary>
			internal EmulationType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarIOPort$PortNameSetting']"
		[Register ("com/mivadex/stario/StarIOPort$PortNameSetting", DoNotGenerateAcw=true)]
		public sealed class PortNameSetting : global::Java.Lang.Enum {


			/// <summary>
			/// Field ID for BLE, resolved lazily against the PortNameSetting class.
			/// </summary>
			static IntPtr BLE_jfieldId;
			[Register ("BLE")]
			public static global::Com.Mivadex.Stario.StarIOPort.PortNameSetting Ble {
				get {
					if (BLE_jfieldId == IntPtr.Zero)
						BLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BLE", "Lcom/mivadex/stario/StarIOPort$PortNameSetting;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.PortNameSetting> (JNIEnv.GetStaticObjectField (class_ref, BLE_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr BT_jfieldId;
			[Register ("BT")]
			public static global::Com.Mivadex.Stario.StarIOPort.PortNameSetting Bt {
				get {
					if (BT_jfieldId == IntPtr.Zero)
						BT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BT", "Lcom/mivadex/stario/StarIOPort$PortNameSetting;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.PortNameSetting> (JNIEnv.GetStaticObjectField (class_ref, BT_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr TCP_jfieldId;
			[Register ("TCP")]
			public static global::Com.Mivadex.Stario.StarIOPort.PortNameSetting Tcp {
				get {
					if (TCP_jfieldId == IntPtr.Zero)
						TCP_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TCP", "Lcom/mivadex/stario/StarIOPort$PortNameSetting;");
					// Same lazy lookup and read as Ble; BT and USB follow this same pattern.
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.PortNameSetting> (JNIEnv.GetStaticObjectField (class_ref, TCP_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr USB_jfieldId;
			[Register ("USB")]
			public static global::Com.Mivadex.Stario.StarIOPort.PortNameSetting Usb {
				get {
					if (USB_jfieldId == IntPtr.Zero)
						USB_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "USB", "Lcom/mivadex/stario/StarIOPort$PortNameSetting;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarIOPort.PortNameSetting> (JNIEnv.GetStaticObjectField (class_ref, USB_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// Resolves and caches the PortNameSetting Java class for the four constant
					// getters above.
					return JNIEnv.FindClass ("com/mivadex/stario/StarIOPort$PortNameSetting", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (PortNameSetting); }
			}

			/// <summary>
			/// Internal constructor, so values come only from the four static properties.
			/// </summary>
			internal PortNameSetting (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
