/*
 * Exposes a Java class and its two nested Java enums to .NET through JNI. Each member resolves its
 * Java class handle through class_ref, looks up a method or field ID on first use and caches it in
 * a static IntPtr, then calls into the Java runtime and wraps the returned local reference as a
 * managed object. CreateCommandBuilder takes an Emulation value, got from that enum's static
 * properties, ValueOf or Values, and returns the Java side's command builder as an
 * ICommandBuilder. The only shared state is these per-type cached handles and IDs, which are
 * filled lazily and never reset.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt']"
	[global::Android.Runtime.Register ("com/mivadex/starioextension/StarIoExt", DoNotGenerateAcw=true)]
	public partial class StarIoExt : global::Java.Lang.Object {
		/// <summary>
		/// Cache for the Java class handle, written by JNIEnv.FindClass through ref. It stays zero
		/// until class_ref is first read, and 'new' hides the member of the same name on the base
		/// type.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Cached JNI member IDs, where zero means the ID has not been looked up yet. Two threads
		/// racing on first use may each do the lookup and store its result.
		/// </summary>
		static IntPtr id_ctor;
		static IntPtr id_getDescription;
		static IntPtr id_createCommandBuilder_Lcom_mivadex_starioextension_StarIoExt_Emulation_;
				/// <summary>
				/// Resolves the class by its JNI name, with slashes instead of dots. Passing
				/// java_class_handle by ref lets the lookup store its result, so every later lookup
				/// in this class goes through the same cache.
				/// </summary>
				internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/StarIoExt", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tells the Java.Lang.Object base which Java class this wrapper is bound to, so the base
		/// can compare it with the runtime class of the instance it wraps.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Managed counterpart of ThresholdClass. The two must name the same binding, or instances
		/// of this class would be matched against the wrong Java class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (StarIoExt); }
		}

		/// <summary>
		/// Used by the runtime when it wraps a Java reference that already exists, such as a value
		/// returned from a call. The transfer argument says whether the wrapper takes over that
		/// reference or leaves it to the caller.
		/// </summary>
		protected StarIoExt (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt']/constructor[@name='StarIoExt' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public StarIoExt () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, for example when Java
			// created it and the runtime is building its managed peer. Creating a second Java
			// instance here would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass, the Java object is created from the subclass's own type,
				// so the Java instance matches the subclass rather than this base class.
				if (GetType () != typeof (StarIoExt)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// StartCreateInstance only allocates the object and FinishCreateInstance runs
					// its Java constructor. Splitting them means the handle is set on this wrapper
					// before any Java constructor code runs.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// Exact-type path: the "<init>" ID with signature "()V" is the Java no-argument
				// constructor. It is cached like the other IDs.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				// The class_ref overload runs the constructor found through id_ctor on the object
				// created from class_ref.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt']/field[@name='Description']"
		public static string Description {
			// Binds the getter to the Java static method getDescription, which takes no arguments
			// and returns java.lang.String.
			[Register ("getDescription", "()Ljava/lang/String;", "GetGetDescriptionHandler")]
			get {
				if (id_getDescription == IntPtr.Zero)
					id_getDescription = JNIEnv.GetStaticMethodID (class_ref, "getDescription", "()Ljava/lang/String;");
				// The static call returns a local reference to a Java string. GetString copies it
				// into a managed string, and TransferLocalRef lets that call release the local
				// reference.
				return JNIEnv.GetString (JNIEnv.CallStaticObjectMethod  (class_ref, id_getDescription), JniHandleOwnership.TransferLocalRef)!;
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt']/method[@name='createCommandBuilder' and count(parameter)=1 and parameter[1][@type='com.mivadex.starioextension.StarIoExt.Emulation']]"
		[Register ("createCommandBuilder", "(Lcom/mivadex/starioextension/StarIoExt$Emulation;)Lcom/mivadex/starioextension/ICommandBuilder;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.ICommandBuilder CreateCommandBuilder (global::Com.Mivadex.Starioextension.StarIoExt.Emulation p0)
		{
			// The signature names the nested Emulation class with '$', which is how JNI spells a
			// nested Java class.
			if (id_createCommandBuilder_Lcom_mivadex_starioextension_StarIoExt_Emulation_ == IntPtr.Zero)
				id_createCommandBuilder_Lcom_mivadex_starioextension_StarIoExt_Emulation_ = JNIEnv.GetStaticMethodID (class_ref, "createCommandBuilder", "(Lcom/mivadex/starioextension/StarIoExt$Emulation;)Lcom/mivadex/starioextension/ICommandBuilder;");
			try {
				// A one-slot argument array on the stack. It needs no heap allocation and is gone
				// when the method returns.
				JValue* __args = stackalloc JValue [1];
				// Wraps the Java handle held by p0 as the single object argument.
				__args [0] = new JValue (p0);
				// GetObject takes ownership of the returned local reference and gives back a
				// managed ICommandBuilder bound to it.
				global::Com.Mivadex.Starioextension.ICommandBuilder __retval = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.ICommandBuilder> (JNIEnv.CallStaticObjectMethod  (class_ref, id_createCommandBuilder_Lcom_mivadex_starioextension_StarIoExt_Emulation_, __args), JniHandleOwnership.TransferLocalRef);
				return __retval;
			} finally {
				// Keeps p0's managed wrapper reachable until the Java call has returned, so the
				// garbage collector cannot release its Java handle while the call is still using
				// it.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']"
		[global::Android.Runtime.Register ("com/mivadex/starioextension/StarIoExt$CharacterCode", DoNotGenerateAcw=true)]
		public sealed partial class CharacterCode : global::Java.Lang.Enum {
			/// <summary>
			/// One cached static field ID per enum constant, each looked up the first time its
			/// property is read.
			/// </summary>
			static IntPtr Japanese_jfieldId;
			static IntPtr None_jfieldId;
			static IntPtr SimplifiedChinese_jfieldId;
			static IntPtr Standard_jfieldId;
			static IntPtr TraditionalChinese_jfieldId;

			/// <summary>
			/// A handle cache separate from the outer class's, because the nested enum is its own
			/// Java class with its own JNI name.
			/// </summary>
			internal static new IntPtr java_class_handle;
						internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/mivadex/starioextension/StarIoExt$CharacterCode", ref java_class_handle);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/field[@name='Japanese']"
			[Register ("Japanese")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode Japanese {
				// Each read performs a JNI static field fetch and wraps the result. Callers
				// reading a constant inside a loop can hold it in a local variable instead.
				get {
					if (Japanese_jfieldId == IntPtr.Zero)
						Japanese_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Japanese", "Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.GetStaticObjectField (class_ref, Japanese_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/field[@name='None']"
			[Register ("None")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode None {
				// "None" here is the Java constant's name. It is a real CharacterCode value, not a
				// null reference.
				get {
					if (None_jfieldId == IntPtr.Zero)
						None_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "None", "Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.GetStaticObjectField (class_ref, None_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/field[@name='SimplifiedChinese']"
			[Register ("SimplifiedChinese")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode SimplifiedChinese {
				// Same lazy pattern: look up the field ID once, then fetch the field's current
				// object on every read.
				get {
					if (SimplifiedChinese_jfieldId == IntPtr.Zero)
						SimplifiedChinese_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SimplifiedChinese", "Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.GetStaticObjectField (class_ref, SimplifiedChinese_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/field[@name='Standard']"
			[Register ("Standard")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode Standard {
				// The field type descriptor must match the Java declaration exactly, or
				// GetStaticFieldID will fail to find the field.
				get {
					if (Standard_jfieldId == IntPtr.Zero)
						Standard_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Standard", "Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.GetStaticObjectField (class_ref, Standard_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/field[@name='TraditionalChinese']"
			[Register ("TraditionalChinese")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode TraditionalChinese {
				// Wraps the fetched local reference, and the TransferLocalRef argument hands that
				// reference over to the returned wrapper.
				get {
					if (TraditionalChinese_jfieldId == IntPtr.Zero)
						TraditionalChinese_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TraditionalChinese", "Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.GetStaticObjectField (class_ref, TraditionalChinese_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Binds this wrapper to the nested Java enum class, not to the outer StarIoExt class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (CharacterCode); }
			}

			/// <summary>
			/// Internal, so managed code can only get values that already exist on the Java side,
			/// through the properties, ValueOf or Values.
			/// </summary>
			internal CharacterCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
			/// <summary>
			/// Cached ID for the Java enum's static valueOf(String).
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/StarIoExt$CharacterCode;", "")]
			public static unsafe global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode ValueOf (string? p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
				// Creates a Java string local reference from p0. Java's enum valueOf needs an
				// exact, case-sensitive constant name such as "Japanese". A name with no match
				// makes Java throw IllegalArgumentException, and a null name makes it throw
				// NullPointerException, and either is raised back into managed code.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode __retval = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
					return __retval;
				} finally {
					// Deleted in finally so the string's local reference is freed even when
					// valueOf throws, since each thread can hold only a limited number of local
					// references.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Cached ID for the enum's static values() method.
			/// </summary>
			static IntPtr id_values;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.CharacterCode']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/mivadex/starioextension/StarIoExt$CharacterCode;", "")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/StarIoExt$CharacterCode;");
				// Java's values() returns a fresh array on each call. GetArray copies it into a
				// new managed array of wrappers, ordered as the constants are declared in Java,
				// which may differ from the order of the properties above.
				return (global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.StarIoExt.CharacterCode));
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']"
		[global::Android.Runtime.Register ("com/mivadex/starioextension/StarIoExt$Emulation", DoNotGenerateAcw=true)]
		public sealed partial class Emulation : global::Java.Lang.Enum {
			/// <summary>
			/// One cached field ID for each of the eight Emulation constants, each filled on the
			/// first read of its property.
			/// </summary>
			static IntPtr EscPos_jfieldId;
			static IntPtr EscPosMobile_jfieldId;
			static IntPtr None_jfieldId;
			static IntPtr StarDotImpact_jfieldId;
			static IntPtr StarGraphic_jfieldId;
			static IntPtr StarLine_jfieldId;
			static IntPtr StarPRNT_jfieldId;
			static IntPtr StarPRNTL_jfieldId;

			/// <summary>
			/// A handle cache separate from the outer class's and from CharacterCode's, since each
			/// nested enum is a distinct Java class.
			/// </summary>
			internal static new IntPtr java_class_handle;
						internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/mivadex/starioextension/StarIoExt$Emulation", ref java_class_handle);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='EscPos']"
			[Register ("EscPos")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation EscPos {
				// Every constant getter follows the same steps: look up the field ID on first use,
				// then fetch and wrap the static field on each read.
				get {
					if (EscPos_jfieldId == IntPtr.Zero)
						EscPos_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EscPos", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, EscPos_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='EscPosMobile']"
			[Register ("EscPosMobile")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation EscPosMobile {
				get {
					if (EscPosMobile_jfieldId == IntPtr.Zero)
						EscPosMobile_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EscPosMobile", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, EscPosMobile_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='None']"
			[Register ("None")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation None {
				// "None" is a real Emulation value fetched from Java, so passing it to
				// CreateCommandBuilder sends a non-null argument.
				get {
					if (None_jfieldId == IntPtr.Zero)
						None_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "None", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, None_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='StarDotImpact']"
			[Register ("StarDotImpact")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation StarDotImpact {
				get {
					if (StarDotImpact_jfieldId == IntPtr.Zero)
						StarDotImpact_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "StarDotImpact", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, StarDotImpact_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='StarGraphic']"
			[Register ("StarGraphic")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation StarGraphic {
				get {
					if (StarGraphic_jfieldId == IntPtr.Zero)
						StarGraphic_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "StarGraphic", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, StarGraphic_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='StarLine']"
			[Register ("StarLine")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation StarLine {
				get {
					if (StarLine_jfieldId == IntPtr.Zero)
						StarLine_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "StarLine", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, StarLine_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='StarPRNT']"
			[Register ("StarPRNT")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation StarPRNT {
				get {
					// The property name keeps the Java constant's spelling exactly, because the
					// field lookup uses that same string.
					if (StarPRNT_jfieldId == IntPtr.Zero)
						StarPRNT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "StarPRNT", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, StarPRNT_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/field[@name='StarPRNTL']"
			[Register ("StarPRNTL")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation StarPRNTL {
				get {
					if (StarPRNTL_jfieldId == IntPtr.Zero)
						StarPRNTL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "StarPRNTL", "Lcom/mivadex/starioextension/StarIoExt$Emulation;");
					return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.GetStaticObjectField (class_ref, StarPRNTL_jfieldId), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Binds this wrapper to the Emulation Java class so the base compares instances
			/// against the right class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Emulation); }
			}

			/// <summary>
			/// Internal: new Emulation values can only come from Java, never from managed
			/// construction.
			/// </summary>
			internal Emulation (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
			/// <summary>
			/// This ValueOf caches its own method ID, separate from the one in CharacterCode,
			/// because the two belong to different Java classes.
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/StarIoExt$Emulation;", "")]
			public static unsafe global::Com.Mivadex.Starioextension.StarIoExt.Emulation ValueOf (string? p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/StarIoExt$Emulation;");
				// The name must exactly match a constant such as "StarLine". Any other string
				// makes Java throw, and that exception surfaces in managed code.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					global::Com.Mivadex.Starioextension.StarIoExt.Emulation __retval = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.StarIoExt.Emulation> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
					return __retval;
				} finally {
					// Freed in finally so a failed lookup still releases the temporary Java
					// string.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Cached ID for Emulation's values() method.
			/// </summary>
			static IntPtr id_values;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='StarIoExt.Emulation']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/mivadex/starioextension/StarIoExt$Emulation;", "")]
			public static global::Com.Mivadex.Starioextension.StarIoExt.Emulation[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/StarIoExt$Emulation;");
				// Each call builds a new managed array, so changing the array affects only that
				// caller's copy.
				return (global::Com.Mivadex.Starioextension.StarIoExt.Emulation[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Mivadex.Starioextension.StarIoExt.Emulation));
			}

		}
	}
}
