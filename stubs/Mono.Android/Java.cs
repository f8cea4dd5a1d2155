// Stand-in for the Android platform (Mono.Android), namespaces Java.Lang, Java.Interop, Java.Util
// and Java.IO: compile surface only. Written from the callers in 001, 003, 004 and 005; only the
// members they use. GetObject and the lookups return defaults (null) for now; a fake JVM behind
// Android.Runtime.JNIEnv can later fill them in.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Managed peer of a Java object: holds its handle. Bound classes chain to the
	/// (handle, transfer) constructor and override ThresholdClass/ThresholdType.
	/// </summary>
	public class Object : IJavaObject, IDisposable
	{
		IntPtr handle;

		public Object ()
		{
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
		}

		public IntPtr Handle => handle;

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
		}

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual System.Type ThresholdType => typeof (Object);

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return null;
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return GetObject<T> (handle, transfer);
		}

		public void Dispose ()
		{
		}
	}

	public abstract class Enum : Object
	{
		protected Enum (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}

	public sealed class Boolean : Object
	{
		public Boolean (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}

	public interface ICloneable : IJavaObject
	{
	}

	public class Throwable : Exception
	{
	}
}

namespace Java.Interop
{
	public static class TypeManager
	{
		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
		}

		public static string LookupTypeMapping (string[] mappings, string javaType) => null;
	}
}

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object
	{
		readonly string name;

		UUID (string name)
		{
			this.name = name;
		}

		public static UUID FromString (string name) => new UUID (name);

		public override string ToString () => name;
	}
}

namespace Java.IO
{
	/// <summary>
	/// Placeholder: 003 only writes "using Java.IO;", so the namespace must exist.
	/// </summary>
	public interface ISerializable : IJavaObject
	{
	}
}
