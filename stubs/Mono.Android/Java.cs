// Stand-in for the Android platform (Mono.Android), namespaces Java.Lang, Java.Interop, Java.Util
// and Java.IO. Written from the callers in 001, 003, 004 and 005; only the members they use. A
// Java.Lang.Object is the managed peer of an object of the in-memory Java VM (StandIn/JavaVM.cs);
// TypeManager's lookups return defaults (null).
using System;
using Android.Runtime;
using Android.StandIn;

namespace Java.Lang
{
	/// <summary>
	/// Managed peer of a Java object: holds its handle. Bound classes chain to the
	/// (handle, transfer) constructor and override ThresholdClass/ThresholdType.
	/// </summary>
	public class Object : IJavaObject, IDisposable
	{
		IntPtr handle;
		readonly bool managedOnly;

		/// <summary>
		/// An object made in managed code: it gets a handle (its own Java object in the stand-in
		/// VM) the first time Handle is read, e.g. when it is passed to Java.
		/// </summary>
		public Object ()
		{
			managedOnly = true;
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
			JavaVM.AddPeer (handle, this);
		}

		public IntPtr Handle {
			get {
				if (handle == IntPtr.Zero && managedOnly)
					handle = JavaVM.HandleOf (this);
				return handle;
			}
		}

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
			JavaVM.AddPeer (value, this);
		}

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual System.Type ThresholdType => typeof (Object);

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return (T) JavaVM.GetObject (handle, typeof (T));
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return GetObject<T> (handle, transfer);
		}

		/// <summary>
		/// The Java object's toString() (an enum constant's name) for a peer of a Java object.
		/// </summary>
		public override string ToString ()
		{
			if (handle == IntPtr.Zero || managedOnly)
				return base.ToString ();
			return JavaVM.ValueOf (handle)?.ToString ();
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
