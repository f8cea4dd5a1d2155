// Stand-in for the Invoker classes that the bindings name in their [Register] attributes but do not
// contain (001's IPrinterInvoker ..., 005's ICommandBuilderInvoker, 004's StarIOPortInvoker): the
// managed peer of a Java object whose managed type is an interface or abstract class. Made at run
// time with Reflection.Emit: a class that implements the interface on Java.Lang.Object (or derives
// from the abstract class) and sends each abstract member, by its [Register] Java name and
// signature, to the Java object through the stand-in VM.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Android.Runtime;

namespace Android.StandIn
{
	public static class JavaInvokers
	{
		static readonly object gate = new object ();
		static readonly Dictionary<Type, Type> made = new Dictionary<Type, Type> ();
		static readonly List<MethodInfo> methods = new List<MethodInfo> ();
		static ModuleBuilder module;

		/// <summary>
		/// The invoker type for an interface or abstract class: its constructor takes
		/// (IntPtr, JniHandleOwnership).
		/// </summary>
		internal static Type For (Type type)
		{
			lock (gate) {
				Type invoker;
				if (!made.TryGetValue (type, out invoker))
					made [type] = invoker = Make (type);
				return invoker;
			}
		}

		/// <summary>
		/// Not for callers: public only because the generated members (another assembly) call it.
		/// Called by the generated members: runs the Java method that method (by index) binds on
		/// self's Java object and returns its result as the member's return type.
		/// </summary>
		public static object Invoke (IJavaObject self, int index, object [] args)
		{
			MethodInfo method;
			lock (gate)
				method = methods [index];
			var register = method.GetCustomAttribute<RegisterAttribute> ();
			var name = register?.Name ?? char.ToLowerInvariant (method.Name [0]) + method.Name.Substring (1);
			var member = new JavaVM.Member { Name = name, Signature = register?.Signature, ClassName = method.DeclaringType.FullName };
			var javaArgs = args.Select (JavaVM.ToJava).ToArray ();
			var result = JavaVM.Invoke (JavaVM.ValueOf (self.Handle), member, javaArgs);
			return JavaVM.ToManaged (result, method.ReturnType);
		}

		static Type Make (Type type)
		{
			if (module == null)
				module = AssemblyBuilder.DefineDynamicAssembly (new AssemblyName ("Mono.Android.Invokers"), AssemblyBuilderAccess.Run)
					.DefineDynamicModule ("Mono.Android.Invokers");
			var baseType = type.IsInterface ? typeof (Java.Lang.Object) : type;
			var builder = module.DefineType (type.FullName + "Invoker", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.Class, baseType);

			// .ctor (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			var baseCtor = baseType.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new [] { typeof (IntPtr), typeof (JniHandleOwnership) }, null);
			var ctor = builder.DefineConstructor (MethodAttributes.Public, CallingConventions.Standard, new [] { typeof (IntPtr), typeof (JniHandleOwnership) });
			var il = ctor.GetILGenerator ();
			il.Emit (OpCodes.Ldarg_0);
			il.Emit (OpCodes.Ldarg_1);
			il.Emit (OpCodes.Ldarg_2);
			il.Emit (OpCodes.Call, baseCtor);
			il.Emit (OpCodes.Ret);

			if (type.IsInterface) {
				builder.AddInterfaceImplementation (type);
				var interfaces = new [] { type }.Concat (type.GetInterfaces ()).Where (i => !i.IsAssignableFrom (typeof (Java.Lang.Object)));
				foreach (var method in interfaces.SelectMany (i => i.GetMethods ())) {
					var body = builder.DefineMethod (method.DeclaringType.FullName + "." + method.Name,
						MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
						method.ReturnType, method.GetParameters ().Select (p => p.ParameterType).ToArray ());
					EmitBody (body, method);
					builder.DefineMethodOverride (body, method);
				}
			} else {
				var abstracts = type.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where (m => m.IsAbstract);
				foreach (var method in abstracts) {
					var access = method.Attributes & MethodAttributes.MemberAccessMask;
					var body = builder.DefineMethod (method.Name, access | MethodAttributes.Virtual | MethodAttributes.HideBySig,
						method.ReturnType, method.GetParameters ().Select (p => p.ParameterType).ToArray ());
					EmitBody (body, method);
					builder.DefineMethodOverride (body, method);
				}
			}
			return builder.CreateTypeInfo ().AsType ();
		}

		// return (R) JavaInvokers.Invoke (this, index, new object [] { arg1, ... });
		static void EmitBody (MethodBuilder body, MethodInfo method)
		{
			int index;
			lock (gate) {
				index = methods.Count;
				methods.Add (method);
			}
			var parameters = method.GetParameters ();
			var il = body.GetILGenerator ();
			il.Emit (OpCodes.Ldarg_0);
			il.Emit (OpCodes.Ldc_I4, index);
			il.Emit (OpCodes.Ldc_I4, parameters.Length);
			il.Emit (OpCodes.Newarr, typeof (object));
			for (int i = 0; i < parameters.Length; i++) {
				var type = parameters [i].ParameterType;
				if (type.IsByRef)
					throw new NotSupportedException ("stand-in JVM: ref parameter in " + method);
				il.Emit (OpCodes.Dup);
				il.Emit (OpCodes.Ldc_I4, i);
				il.Emit (OpCodes.Ldarg, (short) (i + 1));
				if (type.IsValueType)
					il.Emit (OpCodes.Box, type);
				il.Emit (OpCodes.Stelem_Ref);
			}
			il.Emit (OpCodes.Call, typeof (JavaInvokers).GetMethod (nameof (Invoke)));
			if (method.ReturnType == typeof (void))
				il.Emit (OpCodes.Pop);
			else if (method.ReturnType.IsValueType)
				il.Emit (OpCodes.Unbox_Any, method.ReturnType);
			else
				il.Emit (OpCodes.Castclass, method.ReturnType);
			il.Emit (OpCodes.Ret);
		}
	}
}
