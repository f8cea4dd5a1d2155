/*
 * Binds the Java enum ICommandBuilder.InternationalType, giving C# read-only static properties for
 * sixteen of its constants plus the static valueOf and values methods. Each property pairs a
 * static IntPtr field-ID cache with a getter. The getter resolves class_ref, looks the ID up once
 * by Java name and the shared enum descriptor, then reads the Java static field and wraps the
 * local reference it returns. Every member shares the class handle in java_class_handle, so
 * whichever member runs first performs the class lookup for all the others. The managed properties
 * Uk and Usa read the Java fields named UK and USA.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Mivadex.Starioextension
{
	/// <summary>
	/// Register binds this managed type to the nested Java enum InternationalType;
	/// DoNotGenerateAcw=true stops the build from creating a Java wrapper class, since this type
	/// wraps an existing one.
	/// </summary>
	[global::Android.Runtime.Register ("com/mivadex/starioextension/ICommandBuilder$InternationalType", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderInternationalType : global::Java.Lang.Enum {


		/// <summary>
		/// A JNI field ID stays valid until its class is unloaded, so caching it once in a static
		/// is enough and no per-read lookup is needed.
		/// </summary>
		static IntPtr Denmark_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Denmark']"
		[Register ("Denmark")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Denmark {
			get {
				if (Denmark_jfieldId == IntPtr.Zero)
					Denmark_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Denmark", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				// On the first read of Denmark, class_ref finds the class, GetStaticFieldID fills
				// Denmark_jfieldId, GetStaticObjectField fetches a local reference and GetObject
				// wraps it; a second read skips both lookups.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Denmark_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Denmark2 is a separate Java constant from Denmark with its own ID cache; the digit is
		/// part of the Java field name and must stay in the lookup string.
		/// </summary>
		static IntPtr Denmark2_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Denmark2']"
		[Register ("Denmark2")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Denmark2 {
			get {
				if (Denmark2_jfieldId == IntPtr.Zero)
					Denmark2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Denmark2", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Denmark2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr France_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='France']"
		[Register ("France")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType France {
			get {
				// The lookup string is checked only at run time, on first access, so a misspelled
				// name here still compiles but fails the first time France is read.
				if (France_jfieldId == IntPtr.Zero)
					France_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "France", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, France_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Germany_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Germany']"
		[Register ("Germany")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Germany {
			get {
				// The descriptor names the enum type itself because each constant is an instance
				// of InternationalType; every property in this class passes the same descriptor.
				if (Germany_jfieldId == IntPtr.Zero)
					Germany_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Germany", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Germany_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Ireland_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Ireland']"
		[Register ("Ireland")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Ireland {
			get {
				if (Ireland_jfieldId == IntPtr.Zero)
					Ireland_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Ireland", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				// A Java enum constant is a single instance held in a static final field, so every
				// read of Ireland refers to the same Java object even though this code keeps no
				// managed cache of it.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Ireland_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Italy_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Italy']"
		[Register ("Italy")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Italy {
			// There is no setter, matching Java enum constants, which are static final fields and
			// cannot be reassigned.
			get {
				if (Italy_jfieldId == IntPtr.Zero)
					Italy_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Italy", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Italy_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Japan_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Japan']"
		[Register ("Japan")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Japan {
			get {
				// Access order among the constants does not matter: whichever getter runs first
				// resolves class_ref, and each getter then resolves only its own field ID.
				if (Japan_jfieldId == IntPtr.Zero)
					Japan_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Japan", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Japan_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Korea_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Korea']"
		[Register ("Korea")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Korea {
			get {
				// The getter does no checking of its own, so any failure from GetStaticFieldID or
				// GetStaticObjectField comes from the JNI layer and surfaces from this property.
				if (Korea_jfieldId == IntPtr.Zero)
					Korea_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Korea", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Korea_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr LatinAmerica_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='LatinAmerica']"
		[Register ("LatinAmerica")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType LatinAmerica {
			get {
				if (LatinAmerica_jfieldId == IntPtr.Zero)
					LatinAmerica_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LatinAmerica", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, LatinAmerica_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Legal_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Legal']"
		[Register ("Legal")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Legal {
			get {
				if (Legal_jfieldId == IntPtr.Zero)
					Legal_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Legal", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Legal_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Norway_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Norway']"
		[Register ("Norway")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Norway {
			get {
				if (Norway_jfieldId == IntPtr.Zero)
					Norway_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Norway", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Norway_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Spain_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Spain']"
		[Register ("Spain")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Spain {
			get {
				if (Spain_jfieldId == IntPtr.Zero)
					Spain_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Spain", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Spain_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Spain2_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Spain2']"
		[Register ("Spain2")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Spain2 {
			get {
				// As with Denmark and Denmark2, Spain and Spain2 are distinct Java fields, so
				// ValueOf("Spain2") returns this constant and not Spain.
				if (Spain2_jfieldId == IntPtr.Zero)
					Spain2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Spain2", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Spain2_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Sweden_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='Sweden']"
		[Register ("Sweden")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Sweden {
			get {
				if (Sweden_jfieldId == IntPtr.Zero)
					Sweden_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Sweden", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, Sweden_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The ID cache keeps the Java spelling UK while the property is named Uk; only the string
		/// passed to GetStaticFieldID decides which Java field is read.
		/// </summary>
		static IntPtr UK_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='UK']"
		[Register ("UK")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Uk {
			get {
				if (UK_jfieldId == IntPtr.Zero)
					UK_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UK", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, UK_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The property Usa likewise reads the Java field USA, so ValueOf must be given "USA" to
		/// return this constant; "Usa" is an unknown name to the case-sensitive Java valueOf.
		/// </summary>
		static IntPtr USA_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/field[@name='USA']"
		[Register ("USA")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType Usa {
			get {
				if (USA_jfieldId == IntPtr.Zero)
					USA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "USA", "Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.GetStaticObjectField (class_ref, USA_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every property above, as well as ValueOf and Values, calls this getter first; FindClass
		/// searches for the class only while java_class_handle is still zero and returns the stored
		/// handle after that.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/ICommandBuilder$InternationalType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Base-class members use these two overrides to learn which Java class and which managed
		/// type this peer represents.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderInternationalType); }
		}

		/// <summary>
		/// Used when a Java InternationalType reference must be wrapped, as in the GetObject calls
		/// above; transfer decides whether the wrapper takes over the given reference.
		/// </summary>
		internal CommandBuilderInternationalType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_valueOf_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;", "")]
		public static unsafe Com.Mivadex.Starioextension.CommandBuilderInternationalType ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
			// ValueOf("Japan") runs this way: NewString builds a Java string, which goes in as the
			// only JValue argument. valueOf returns the Japan constant as a local reference,
			// GetObject wraps it, and the finally block deletes the Java string.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// An unknown name makes Java's valueOf throw IllegalArgumentException, which
				// reaches the caller as an exception after the finally block has freed native_p0.
				return global::Java.Lang.Object.GetObject<Com.Mivadex.Starioextension.CommandBuilderInternationalType> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_values;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/class[@name='ICommandBuilder.InternationalType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;", "")]
		public static Com.Mivadex.Starioextension.CommandBuilderInternationalType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/mivadex/starioextension/ICommandBuilder$InternationalType;");
			// values reports every constant of the loaded Java class in declaration order; each
			// call returns a new Java array, which GetArray turns into a managed
			// InternationalType[].
			return (Com.Mivadex.Starioextension.CommandBuilderInternationalType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Mivadex.Starioextension.CommandBuilderInternationalType));
		}
	}
}
