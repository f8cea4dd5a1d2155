// Stand-in for the Java VM that Android.Runtime.JNIEnv talks to on a device: a small in-memory one.
// Classes, methods and fields get interned ids; Java objects live in a handle table; a method call
// goes, by class name, method name and the argument types of its JNI signature, to a plain C#
// "Java side" (the devices' stand-ins under Devices/, registered below); an object of an interface
// or abstract type gets a managed peer made at run time (JavaInvokers), as the binding's missing
// Invoker classes would. Enum constants are made on first read of their static field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Android.StandIn
{
	/// <summary>
	/// A Java object of the stand-in VM. Devices subclass it; its public methods are the Java
	/// methods (matched ignoring case: Java "getPrinter" is C# GetPrinter). Fields holds the
	/// instance fields that bindings read and write through JNIEnv.
	/// </summary>
	public class JavaObject
	{
		public JavaObject (string className)
		{
			ClassName = className;
		}

		/// <summary>
		/// JNI class name, e.g. "com/mivadex/stario/StarPrinterStatus".
		/// </summary>
		public string ClassName { get; }

		public Dictionary<string, object> Fields { get; } = new Dictionary<string, object> ();

		public override string ToString () => ClassName.Replace ('/', '.') + "@" + RuntimeHelpers.GetHashCode (this).ToString ("x");
	}

	/// <summary>
	/// A constant of a Java enum; one object per constant, so the same constant has one handle.
	/// </summary>
	public sealed class JavaEnum : JavaObject
	{
		internal JavaEnum (string className, string name)
			: base (className)
		{
			Name = name;
		}

		public string Name { get; }

		public override string ToString () => Name;
	}

	public static class JavaVM
	{
		internal sealed class Member
		{
			public string ClassName, Name, Signature;
			public bool IsStatic;
		}

		sealed class SameObject : IEqualityComparer<object>
		{
			public new bool Equals (object x, object y) => ReferenceEquals (x, y);
			public int GetHashCode (object obj) => RuntimeHelpers.GetHashCode (obj);
		}

		static readonly object gate = new object ();
		static long next = 0x1000;
		static readonly Dictionary<string, IntPtr> classIds = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> classNames = new Dictionary<IntPtr, string> ();
		static readonly Dictionary<string, IntPtr> memberIds = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, Member> members = new Dictionary<IntPtr, Member> ();
		static readonly Dictionary<IntPtr, object> values = new Dictionary<IntPtr, object> ();
		static readonly Dictionary<object, IntPtr> handlesOf = new Dictionary<object, IntPtr> (new SameObject ());
		static readonly Dictionary<IntPtr, IJavaObject> peers = new Dictionary<IntPtr, IJavaObject> ();
		static readonly Dictionary<string, JavaEnum> enums = new Dictionary<string, JavaEnum> ();
		static readonly Dictionary<string, Type> javaSides = new Dictionary<string, Type> ();

		static JavaVM ()
		{
			Register ("com/obsalin/device/DeviceManager", typeof (Devices.ObsalinDeviceManager));
			Register ("com/mivadex/stario/StarIOPort", typeof (Devices.StarPort));
			Register ("com/mivadex/starioextension/StarIoExt", typeof (Devices.StarIoExt));
		}

		/// <summary>
		/// Names the C# type whose public static methods and constructors are the Java class's.
		/// A later registration for the same class replaces the earlier one.
		/// </summary>
		public static void Register (string className, Type javaSide)
		{
			lock (gate)
				javaSides [className] = javaSide;
		}

		/// <summary>
		/// The constant of a Java enum, the same object GetStaticObjectField gives for it.
		/// </summary>
		public static JavaEnum EnumConstant (string className, string name)
		{
			lock (gate) {
				JavaEnum constant;
				if (!enums.TryGetValue (className + "." + name, out constant))
					enums [className + "." + name] = constant = new JavaEnum (className, name);
				return constant;
			}
		}

		// Ids.

		internal static IntPtr ClassId (string className)
		{
			lock (gate) {
				IntPtr id;
				if (!classIds.TryGetValue (className, out id)) {
					id = new IntPtr (++next);
					classIds [className] = id;
					classNames [id] = className;
				}
				return id;
			}
		}

		internal static string ClassName (IntPtr classId)
		{
			lock (gate) {
				string name;
				if (!classNames.TryGetValue (classId, out name))
					throw new ArgumentException ("stand-in JVM: unknown class id " + classId);
				return name;
			}
		}

		internal static IntPtr MemberId (IntPtr classId, string name, string signature, bool isStatic)
		{
			var className = ClassName (classId);
			var key = (isStatic ? "static " : "") + className + "." + name + signature;
			lock (gate) {
				IntPtr id;
				if (!memberIds.TryGetValue (key, out id)) {
					id = new IntPtr (++next);
					memberIds [key] = id;
					members [id] = new Member { ClassName = className, Name = name, Signature = signature, IsStatic = isStatic };
				}
				return id;
			}
		}

		internal static Member MemberOf (IntPtr memberId)
		{
			lock (gate) {
				Member member;
				if (!members.TryGetValue (memberId, out member))
					throw new ArgumentException ("stand-in JVM: unknown method or field id " + memberId);
				return member;
			}
		}

		// Handles. Strings and arrays get a new handle each time they cross, and lose it when it is
		// deleted; every other object keeps one handle for its life.

		internal static IntPtr HandleOf (object value)
		{
			if (value == null)
				return IntPtr.Zero;
			lock (gate) {
				IntPtr handle;
				if (!(value is string || value is Array) && handlesOf.TryGetValue (value, out handle))
					return handle;
				handle = new IntPtr (++next);
				values [handle] = value;
				if (!(value is string || value is Array))
					handlesOf [value] = handle;
				return handle;
			}
		}

		internal static object ValueOf (IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (gate) {
				object value;
				if (!values.TryGetValue (handle, out value))
					throw new ArgumentException ("stand-in JVM: stale or unknown handle " + handle);
				return value;
			}
		}

		internal static void DeleteLocalRef (IntPtr handle)
		{
			lock (gate) {
				object value;
				if (values.TryGetValue (handle, out value) && (value is string || value is Array))
					values.Remove (handle);
			}
		}

		internal static void AddPeer (IntPtr handle, IJavaObject peer)
		{
			if (handle == IntPtr.Zero)
				return;
			lock (gate)
				peers [handle] = peer;
		}

		/// <summary>
		/// The managed peer of a Java object as type (Java.Lang.Object.GetObject): the one already
		/// made, else a new one through the type's (IntPtr, JniHandleOwnership) constructor, for an
		/// interface or abstract type a generated invoker's.
		/// </summary>
		internal static object GetObject (IntPtr handle, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (gate) {
				IJavaObject peer;
				if (peers.TryGetValue (handle, out peer) && type.IsInstanceOfType (peer))
					return peer;
				var value = ValueOf (handle);
				if (value is IJavaObject && type.IsInstanceOfType (value))
					return value;
				var peerType = type.IsInterface || type.IsAbstract ? JavaInvokers.For (type) : type;
				return Activator.CreateInstance (peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new object [] { handle, JniHandleOwnership.DoNotTransfer }, null);
			}
		}

		// Fields.

		internal static object GetStaticField (IntPtr fieldId)
		{
			var field = MemberOf (fieldId);
			var javaSide = JavaSide (field.ClassName);
			var property = javaSide?.GetProperty (field.Name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
			if (property != null)
				return property.GetValue (null);
			if (field.Signature == "L" + field.ClassName + ";")
				return EnumConstant (field.ClassName, field.Name);
			return Default (field.Signature);
		}

		internal static object GetField (IntPtr instance, IntPtr fieldId)
		{
			var field = MemberOf (fieldId);
			var target = ValueOf (instance) as JavaObject;
			object value;
			if (target != null && target.Fields.TryGetValue (field.Name, out value))
				return value;
			return Default (field.Signature);
		}

		internal static void SetField (IntPtr instance, IntPtr fieldId, object value)
		{
			var field = MemberOf (fieldId);
			var target = ValueOf (instance) as JavaObject;
			if (target == null)
				throw new InvalidOperationException ("stand-in JVM: no fields on " + ValueOf (instance));
			target.Fields [field.Name] = value;
		}

		static object Default (string signature)
		{
			switch (signature [0]) {
			case 'Z': return false;
			case 'I': return 0;
			case 'J': return 0L;
			default: return null;
			}
		}

		// Calls.

		/// <summary>
		/// A JNI call: the arguments come as jvalues and are read by the signature.
		/// </summary>
		internal static unsafe object Call (IntPtr instanceOrClass, IntPtr methodId, JValue* args)
		{
			var method = MemberOf (methodId);
			var types = ParameterTypes (method.Signature);
			var javaArgs = new object [types.Count];
			for (int i = 0; i < types.Count; i++)
				javaArgs [i] = FromJValue (args [i], types [i]);
			return Invoke (method.IsStatic || method.Name == "<init>" ? null : ValueOf (instanceOrClass), method, javaArgs);
		}

		internal static object Call (IntPtr instanceOrClass, IntPtr methodId, JValue[] args)
		{
			unsafe {
				fixed (JValue* p = args)
					return Call (instanceOrClass, methodId, p);
			}
		}

		/// <summary>
		/// Runs a Java method on its Java side: target's public instance method, or for a static
		/// method (target null) the registered type's public static one, of that name (ignoring
		/// case) and the signature's argument types. "&lt;init&gt;" is a constructor.
		/// </summary>
		internal static object Invoke (object target, Member method, object [] javaArgs)
		{
			var types = ParameterTypes (method.Signature);
			Type javaSide = target?.GetType () ?? JavaSide (method.ClassName);
			if (javaSide == null && method.Name == "<init>")
				return new JavaObject (method.ClassName);
			MethodBase found = null;
			if (javaSide != null) {
				IEnumerable<MethodBase> candidates = method.Name == "<init>"
					? (IEnumerable<MethodBase>) javaSide.GetConstructors ()
					: javaSide.GetMethods (target == null ? BindingFlags.Public | BindingFlags.Static : BindingFlags.Public | BindingFlags.Instance)
						.Where (m => string.Equals (m.Name, method.Name, StringComparison.OrdinalIgnoreCase));
				found = candidates.FirstOrDefault (m => Fits (m.GetParameters (), types));
			}
			if (found == null)
				throw new MissingMethodException ($"stand-in JVM: {method.ClassName}.{method.Name}{method.Signature} has no Java side"
					+ (target == null ? "" : " on " + target.GetType ().Name));
			try {
				return found is ConstructorInfo ctor ? ctor.Invoke (javaArgs) : found.Invoke (target, javaArgs);
			} catch (TargetInvocationException e) when (e.InnerException != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		static Type JavaSide (string className)
		{
			lock (gate) {
				Type type;
				return javaSides.TryGetValue (className, out type) ? type : null;
			}
		}

		// A Java-side parameter fits when it is the signature's type; for a Java object type of the
		// signature (not a string or byte[]), any reference type fits.
		static bool Fits (ParameterInfo [] parameters, List<string> types)
		{
			if (parameters.Length != types.Count)
				return false;
			for (int i = 0; i < parameters.Length; i++) {
				var expected = ClrType (types [i]);
				var actual = parameters [i].ParameterType;
				if (actual != expected && !(expected == typeof (object) && !actual.IsValueType))
					return false;
			}
			return true;
		}

		static Type ClrType (string type)
		{
			switch (type) {
			case "Z": return typeof (bool);
			case "B": return typeof (sbyte);
			case "C": return typeof (char);
			case "S": return typeof (short);
			case "I": return typeof (int);
			case "J": return typeof (long);
			case "F": return typeof (float);
			case "D": return typeof (double);
			case "[B": return typeof (byte[]);
			case "Ljava/lang/String;": return typeof (string);
			default: return typeof (object);
			}
		}

		/// <summary>
		/// The argument types of a JNI signature, e.g. "(Ljava/lang/String;ZII)V" gives
		/// "Ljava/lang/String;", "Z", "I", "I".
		/// </summary>
		internal static List<string> ParameterTypes (string signature)
		{
			var types = new List<string> ();
			if (signature == null || signature [0] != '(')
				return types;
			int i = 1;
			while (signature [i] != ')') {
				int start = i;
				while (signature [i] == '[')
					i++;
				if (signature [i] == 'L')
					i = signature.IndexOf (';', i);
				i++;
				types.Add (signature.Substring (start, i - start));
			}
			return types;
		}

		static object FromJValue (JValue value, string type)
		{
			switch (type [0]) {
			case 'Z': return value.i != 0;
			case 'B': return (sbyte) value.i;
			case 'C': return (char) value.i;
			case 'S': return (short) value.i;
			case 'I': return value.i;
			case 'J': return value.l.ToInt64 ();
			case 'L':
			case '[':
				return ValueOf (value.l);
			default:
				throw new NotSupportedException ("stand-in JVM: argument type " + type);
			}
		}

		// Between managed values and Java values.

		/// <summary>
		/// What a managed argument is on the Java side: a peer stands for its Java object.
		/// </summary>
		internal static object ToJava (object managed)
		{
			var peer = managed as IJavaObject;
			return peer == null ? managed : ValueOf (peer.Handle);
		}

		/// <summary>
		/// A Java result as the managed type a member returns: a peer for Java types, a list of
		/// them for IList&lt;T&gt;, the value itself for strings, arrays and primitives.
		/// </summary>
		internal static object ToManaged (object java, Type type)
		{
			if (type == typeof (void))
				return null;
			if (java == null)
				return type.IsValueType ? Activator.CreateInstance (type) : null;
			if (typeof (IJavaObject).IsAssignableFrom (type))
				return GetObject (HandleOf (java), type);
			if (type.IsInstanceOfType (java))
				return java;
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (IList<>) && java is IList) {
				var element = type.GetGenericArguments () [0];
				var list = (IList) Activator.CreateInstance (typeof (List<>).MakeGenericType (element));
				foreach (var item in (IList) java)
					list.Add (ToManaged (item, element));
				return list;
			}
			if (type.IsPrimitive)
				return Convert.ChangeType (java, type);
			throw new InvalidCastException ($"stand-in JVM: {java.GetType ().Name} is not a {type.Name}");
		}
	}
}
