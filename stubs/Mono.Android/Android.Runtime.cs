// Stand-in for the Android platform (Mono.Android), namespace Android.Runtime: compile surface only.
// Written from the callers in 001, 003, 004 and 005; only the members they use. The JNIEnv bodies
// return defaults (IntPtr.Zero, false, 0, null) for now; JNIEnv is a static partial class so an
// in-memory fake JVM can later stand behind the same signatures.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
	/// <summary>
	/// Names the Java type or member a managed type or member binds: (name) for types, fields and
	/// enum constants, (name, signature, connector) for methods and constructors.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, string signature, string connector)
			: this (name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
	}

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	/// <summary>
	/// One JNI call argument (a jvalue). Unmanaged, so callers can stackalloc it; objects travel as
	/// their handles.
	/// </summary>
	[StructLayout (LayoutKind.Explicit)]
	public struct JValue
	{
		[FieldOffset (0)] internal int i;
		[FieldOffset (0)] internal IntPtr l;

		public JValue (int value)
			: this ()
		{
			i = value;
		}

		public JValue (IntPtr value)
			: this ()
		{
			l = value;
		}

		public JValue (IJavaObject value)
			: this ()
		{
			l = value == null ? IntPtr.Zero : value.Handle;
		}
	}

	public static partial class JNIEnv
	{
		// Classes and member ids.
		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle) => cachedJniClassHandle;
		public static IntPtr GetMethodID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetStaticMethodID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetFieldID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetStaticFieldID (IntPtr kls, string name, string signature) => IntPtr.Zero;

		// Fields.
		public static IntPtr GetStaticObjectField (IntPtr kls, IntPtr fieldID) => IntPtr.Zero;
		public static bool GetStaticBooleanField (IntPtr kls, IntPtr fieldID) => false;
		public static bool GetBooleanField (IntPtr instance, IntPtr fieldID) => false;
		public static int GetIntField (IntPtr instance, IntPtr fieldID) => 0;
		public static IntPtr GetObjectField (IntPtr instance, IntPtr fieldID) => IntPtr.Zero;
		public static void SetField (IntPtr instance, IntPtr fieldID, bool value) { }
		public static void SetField (IntPtr instance, IntPtr fieldID, int value) { }
		public static void SetField (IntPtr instance, IntPtr fieldID, IntPtr value) { }

		// Method calls.
		public static IntPtr CallStaticObjectMethod (IntPtr kls, IntPtr methodID) => IntPtr.Zero;
		public static unsafe IntPtr CallStaticObjectMethod (IntPtr kls, IntPtr methodID, JValue* args) => IntPtr.Zero;
		public static void CallStaticVoidMethod (IntPtr kls, IntPtr methodID) { }
		public static unsafe void CallStaticVoidMethod (IntPtr kls, IntPtr methodID, JValue* args) { }
		public static IntPtr CallObjectMethod (IntPtr instance, IntPtr methodID) => IntPtr.Zero;
		public static unsafe IntPtr CallObjectMethod (IntPtr instance, IntPtr methodID, JValue* args) => IntPtr.Zero;
		public static bool CallBooleanMethod (IntPtr instance, IntPtr methodID) => false;
		public static IntPtr CallNonvirtualObjectMethod (IntPtr instance, IntPtr kls, IntPtr methodID) => IntPtr.Zero;

		// Strings, arrays and references.
		public static IntPtr NewString (string text) => IntPtr.Zero;
		public static string GetString (IntPtr value, JniHandleOwnership transfer) => null;
		public static void DeleteLocalRef (IntPtr jobject) { }
		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) => null;
		public static IntPtr NewArray (byte[] array) => IntPtr.Zero;
		public static void CopyArray (IntPtr src, byte[] dest) { }
		public static void CopyArray (byte[] src, IntPtr dest) { }
		public static IntPtr ToLocalJniHandle (IJavaObject value) => IntPtr.Zero;

		// Object creation: Start allocates the Java instance, Finish runs its constructor.
		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance (IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters) => IntPtr.Zero;
		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }
		public static void FinishCreateInstance (IntPtr instance, IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters) { }
	}

	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	public class JavaList<T>
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
	}

	public class JavaArray<T>
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
		public static IntPtr ToLocalJniHandle (IList<T> value) => IntPtr.Zero;
	}

	public class JavaDictionary<K, V>
	{
		public static IntPtr ToLocalJniHandle (IDictionary<K, V> dictionary) => IntPtr.Zero;
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues () { }
	}
}
