// Stand-in for the Android platform (Mono.Android), namespace Android.Runtime. Written from the
// callers in 001, 003, 004 and 005; only the members they use. JNIEnv runs against the in-memory
// Java VM of StandIn/JavaVM.cs, whose Java objects are the devices' stand-ins (Devices/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Android.StandIn;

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

	/// <summary>
	/// JNI as the bindings call it, over the in-memory VM of Android.StandIn.JavaVM.
	/// </summary>
	public static partial class JNIEnv
	{
		// Classes and member ids.
		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = JavaVM.ClassId (classname);
			return cachedJniClassHandle;
		}

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature) => JavaVM.MemberId (kls, name, signature, false);
		public static IntPtr GetStaticMethodID (IntPtr kls, string name, string signature) => JavaVM.MemberId (kls, name, signature, true);
		public static IntPtr GetFieldID (IntPtr kls, string name, string signature) => JavaVM.MemberId (kls, name, signature, false);
		public static IntPtr GetStaticFieldID (IntPtr kls, string name, string signature) => JavaVM.MemberId (kls, name, signature, true);

		// Fields.
		public static IntPtr GetStaticObjectField (IntPtr kls, IntPtr fieldID) => JavaVM.HandleOf (JavaVM.GetStaticField (fieldID));
		public static bool GetStaticBooleanField (IntPtr kls, IntPtr fieldID) => (bool) JavaVM.GetStaticField (fieldID);
		public static bool GetBooleanField (IntPtr instance, IntPtr fieldID) => (bool) JavaVM.GetField (instance, fieldID);
		public static int GetIntField (IntPtr instance, IntPtr fieldID) => (int) JavaVM.GetField (instance, fieldID);
		public static IntPtr GetObjectField (IntPtr instance, IntPtr fieldID) => JavaVM.HandleOf (JavaVM.GetField (instance, fieldID));
		public static void SetField (IntPtr instance, IntPtr fieldID, bool value) => JavaVM.SetField (instance, fieldID, value);
		public static void SetField (IntPtr instance, IntPtr fieldID, int value) => JavaVM.SetField (instance, fieldID, value);
		public static void SetField (IntPtr instance, IntPtr fieldID, IntPtr value) => JavaVM.SetField (instance, fieldID, JavaVM.ValueOf (value));

		// Method calls.
		public static IntPtr CallStaticObjectMethod (IntPtr kls, IntPtr methodID) => JavaVM.HandleOf (JavaVM.Call (kls, methodID, new JValue [0]));
		public static unsafe IntPtr CallStaticObjectMethod (IntPtr kls, IntPtr methodID, JValue* args) => JavaVM.HandleOf (JavaVM.Call (kls, methodID, args));
		public static void CallStaticVoidMethod (IntPtr kls, IntPtr methodID) => JavaVM.Call (kls, methodID, new JValue [0]);
		public static unsafe void CallStaticVoidMethod (IntPtr kls, IntPtr methodID, JValue* args) => JavaVM.Call (kls, methodID, args);
		public static IntPtr CallObjectMethod (IntPtr instance, IntPtr methodID) => JavaVM.HandleOf (JavaVM.Call (instance, methodID, new JValue [0]));
		public static unsafe IntPtr CallObjectMethod (IntPtr instance, IntPtr methodID, JValue* args) => JavaVM.HandleOf (JavaVM.Call (instance, methodID, args));
		public static bool CallBooleanMethod (IntPtr instance, IntPtr methodID) => (bool) JavaVM.Call (instance, methodID, new JValue [0]);
		/// <summary>
		/// The class argument is ignored here: the call goes through JavaVM.Call with the instance
		/// and method id only, whereas JNI's nonvirtual calls run the implementation declared by
		/// that class.
		/// </summary>
		public static IntPtr CallNonvirtualObjectMethod (IntPtr instance, IntPtr kls, IntPtr methodID) => JavaVM.HandleOf (JavaVM.Call (instance, methodID, new JValue [0]));

		// Strings, arrays and references.
		public static IntPtr NewString (string text) => JavaVM.HandleOf (text);

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			var text = (string) JavaVM.ValueOf (value);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JavaVM.DeleteLocalRef (value);
			return text;
		}

		public static void DeleteLocalRef (IntPtr jobject) => JavaVM.DeleteLocalRef (jobject);

		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
		{
			var array = (Array) JavaVM.ValueOf (array_ptr);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JavaVM.DeleteLocalRef (array_ptr);
			if (array == null)
				return null;
			var copy = Array.CreateInstance (element_type, array.Length);
			for (int i = 0; i < array.Length; i++)
				copy.SetValue (JavaVM.ToManaged (array.GetValue (i), element_type), i);
			return copy;
		}

		public static IntPtr NewArray (byte[] array) => JavaVM.HandleOf (array == null ? null : (byte[]) array.Clone ());
		public static void CopyArray (IntPtr src, byte[] dest) => Array.Copy ((byte[]) JavaVM.ValueOf (src), dest, dest.Length);
		public static void CopyArray (byte[] src, IntPtr dest) => Array.Copy (src, (byte[]) JavaVM.ValueOf (dest), src.Length);
		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

		// Object creation: Start makes the Java instance (running its constructor), Finish has
		// nothing left to do.
		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters)
		{
			var register = (RegisterAttribute) null;
			for (var t = type; register == null && t != null; t = t.BaseType)
				register = (RegisterAttribute) Attribute.GetCustomAttribute (t, typeof (RegisterAttribute), false);
			var kls = JavaVM.ClassId (register?.Name ?? "java/lang/Object");
			return StartCreateInstance (kls, JavaVM.MemberId (kls, "<init>", jniCtorSignature, false), constructorParameters);
		}

		public static IntPtr StartCreateInstance (IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			return JavaVM.HandleOf (JavaVM.Call (jniClass, constructorId, constructorParameters));
		}

		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }
		public static void FinishCreateInstance (IntPtr instance, IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters) { }
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Hands back the same delegate. Mono.Android's version wraps it, so that a managed
		/// exception thrown in a Java callback is caught and passed on to Java.
		/// </summary>
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	public class JavaList<T>
	{
		/// <summary>
		/// The transfer argument is ignored in this stub and in JavaArray below, so
		/// TransferLocalRef deletes no local reference. That differs from GetString and GetArray
		/// above, and from Mono.Android, which releases the reference.
		/// </summary>
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => (IList<T>) JavaVM.ToManaged (JavaVM.ValueOf (handle), typeof (IList<T>));
	}

	public class JavaArray<T>
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => (IList<T>) JavaVM.ToManaged (JavaVM.ValueOf (handle), typeof (IList<T>));
		public static IntPtr ToLocalJniHandle (IList<T> value) => value == null ? IntPtr.Zero : JavaVM.HandleOf (value.Select (v => JavaVM.ToJava (v)).ToList ());
	}

	public class JavaDictionary<K, V>
	{
		public static IntPtr ToLocalJniHandle (IDictionary<K, V> dictionary)
		{
			return dictionary == null ? IntPtr.Zero : JavaVM.HandleOf (dictionary.ToDictionary (p => JavaVM.ToJava (p.Key), p => JavaVM.ToJava (p.Value)));
		}
	}

	public static class ResourceIdManager
	{
		/// <summary>
		/// Does nothing here; Mono.Android's version updates the ids in the app's Resource class at
		/// startup.
		/// </summary>
		public static void UpdateIdValues () { }
	}
}
