/*
 * Exposes the constants of a Java enum nested in a Java command-builder interface as static C#
 * properties, and wraps that enum's static valueOf and values methods, all through raw JNI calls.
 * Every constant property follows one pattern. On first read it resolves a JNI field ID against
 * the class handle from class_ref and caches it in its own static IntPtr. On every read it fetches
 * the Java constant and wraps it as a CommandBuilderCodePageType. class_ref is the shared state
 * behind all of this: it resolves the Java class once and every field and method lookup below
 * depends on it. ValueOf and Values use the same cache-the-ID-then-call shape for static methods.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']"
	[global::Android.Runtime.Register ("com/starmicronics/starioextension/ICommandBuilder$CodePageType", DoNotGenerateAcw=true)]
	public sealed class CommandBuilderCodePageType : global::Java.Lang.Enum {


		/// <summary>
		/// Cached JNI field ID for the Java constant Blank. IntPtr.Zero means the lookup has not
		/// run yet, so only the first read of Blank pays for GetStaticFieldID and later reads reuse
		/// the stored ID.
		/// </summary>
		static IntPtr Blank_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='Blank']"
		[Register ("Blank")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Blank {
			get {
				// The zero check makes the lookup lazy. Nothing touches JNI until this property is
				// first read, and the Java class itself is only resolved at that moment, through
				// class_ref.
				if (CommandBuilderCodePageType.Blank_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.Blank_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Blank", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// GetStaticObjectField returns a JNI local reference. Passing TransferLocalRef
				// hands that reference to GetObject, which takes over releasing it, so this getter
				// must not delete it a second time.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.Blank_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Each constant has its own ID field. When adding a constant by copying a block, change
		/// the ID field name, the Java name string and the Register name together. A block that
		/// mixes them would cache one constant's ID and read it for another property.
		/// </summary>
		static IntPtr CP1001_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP1001']"
		[Register ("CP1001")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp1001 {
			get {
				// The string passed to the lookup is the Java field name CP1001, not the C# name
				// Cp1001. JNI names are case-sensitive, so the C# spelling would not be found.
				if (CommandBuilderCodePageType.CP1001_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP1001_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP1001", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// Only the field ID is cached. The constant itself is read back from Java on every
				// access rather than kept in a managed field.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP1001_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Field ID for CP1250. It is written once, when it is still zero, by the getter below and
		/// is never reset.
		/// </summary>
		static IntPtr CP1250_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP1250']"
		[Register ("CP1250")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp1250 {
			get {
				// The descriptor passed with the name is the JNI type signature of the field: L,
				// the slash-separated class name with $ before the nested type, then a semicolon.
				// If it does not match the Java field's declared type exactly, the lookup fails
				// instead of returning an ID.
				if (CommandBuilderCodePageType.CP1250_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP1250_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP1250", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP1250_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// No lock guards this cache. Two threads reading Cp1251 for the first time may both run
		/// the lookup, and each stores a valid ID for the same field of the same class.
		/// </summary>
		static IntPtr CP1251_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP1251']"
		[Register ("CP1251")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp1251 {
			get {
				if (CommandBuilderCodePageType.CP1251_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP1251_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP1251", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// Each read crosses into Java. A caller that reads Cp1251 in a tight loop can
				// store the returned constant once and reuse it instead.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP1251_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP1252_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP1252']"
		[Register ("CP1252")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp1252 {
			get {
				// If the Java class has no field with this name and descriptor, the lookup throws
				// before the assignment runs. The ID stays zero, so the next read of Cp1252
				// retries the lookup rather than using a bad ID.
				if (CommandBuilderCodePageType.CP1252_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP1252_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP1252", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP1252_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP2001_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP2001']"
		[Register ("CP2001")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp2001 {
			get {
				if (CommandBuilderCodePageType.CP2001_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP2001_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP2001", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// GetObject<T> produces the managed wrapper for the Java reference. When it has to
				// build a new one, it relies on the internal (IntPtr, JniHandleOwnership)
				// constructor declared further down.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP2001_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3001_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3001']"
		[Register ("CP3001")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3001 {
			get {
				// On the first read, class_ref is consulted twice, once for the ID lookup and once
				// for the value read. The handle cached by FindClass makes the second call cheap.
				if (CommandBuilderCodePageType.CP3001_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3001_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3001", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3001_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3002_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3002']"
		[Register ("CP3002")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3002 {
			get {
				if (CommandBuilderCodePageType.CP3002_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3002_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3002", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// Releasing the local reference through TransferLocalRef matters when many
				// constants are read in one native frame. JNI local reference tables are limited,
				// and unreleased references from repeated reads would accumulate.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3002_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The field needs no initializer because static IntPtr fields start as IntPtr.Zero, the
		/// value the getter treats as "not looked up yet".
		/// </summary>
		static IntPtr CP3011_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3011']"
		[Register ("CP3011")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3011 {
			get {
				if (CommandBuilderCodePageType.CP3011_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3011_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3011", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3011_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// A JNI field ID is an opaque value. The only test this code applies to it is comparison
		/// with zero, and it is only ever passed back to JNI calls on the same class.
		/// </summary>
		static IntPtr CP3012_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3012']"
		[Register ("CP3012")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3012 {
			get {
				if (CommandBuilderCodePageType.CP3012_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3012_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3012", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3012_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3021_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3021']"
		[Register ("CP3021")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3021 {
			// The getter is static and takes no instance, so reading Cp3021 never needs an
			// existing CommandBuilderCodePageType object.
			get {
				if (CommandBuilderCodePageType.CP3021_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3021_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3021", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3021_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Worked count for this cache: reading Cp3041 three times performs one GetStaticFieldID
		/// call and three GetStaticObjectField calls.
		/// </summary>
		static IntPtr CP3041_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3041']"
		[Register ("CP3041")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3041 {
			get {
				if (CommandBuilderCodePageType.CP3041_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3041_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3041", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3041_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3840_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3840']"
		[Register ("CP3840")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3840 {
			get {
				if (CommandBuilderCodePageType.CP3840_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3840_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3840", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// Resolution is driven by reading a property, not by the C# type being loaded.
				// FindClass through class_ref runs on the first read of any constant or on the
				// first ValueOf or Values call.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3840_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI field IDs stay valid as long as the Java class is loaded and are not tied to a
		/// thread. That is why one static cache can serve reads from any thread attached to the
		/// Java VM.
		/// </summary>
		static IntPtr CP3841_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3841']"
		[Register ("CP3841")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3841 {
			get {
				if (CommandBuilderCodePageType.CP3841_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3841_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3841", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3841_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3843_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3843']"
		[Register ("CP3843")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3843 {
			get {
				if (CommandBuilderCodePageType.CP3843_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3843_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3843", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// Whatever the Java static field holds at the moment of the call is what gets
				// wrapped and returned.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3843_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3844_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3844']"
		[Register ("CP3844")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3844 {
			get {
				if (CommandBuilderCodePageType.CP3844_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3844_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3844", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// This getter has only two failure points, the ID lookup on first use and the JNI
				// field read. It performs no argument checks because it takes no arguments.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3844_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3845_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3845']"
		[Register ("CP3845")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3845 {
			get {
				if (CommandBuilderCodePageType.CP3845_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3845_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3845", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// For Cp3845, the getter calls GetStaticFieldID only when CP3845_jfieldId is zero.
				// On every call it reads the static object field on class_ref and wraps it.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3845_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3846_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3846']"
		[Register ("CP3846")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3846 {
			get {
				if (CommandBuilderCodePageType.CP3846_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3846_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3846", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3846_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3847_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3847']"
		[Register ("CP3847")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3847 {
			get {
				if (CommandBuilderCodePageType.CP3847_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3847_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3847", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3847_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP3848_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP3848']"
		[Register ("CP3848")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp3848 {
			get {
				if (CommandBuilderCodePageType.CP3848_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP3848_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP3848", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP3848_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached ID for CP437. A first call to Cp437 fills it, and ValueOf("CP437") reaches the
		/// same Java constant by name without touching this field.
		/// </summary>
		static IntPtr CP437_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP437']"
		[Register ("CP437")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp437 {
			get {
				if (CommandBuilderCodePageType.CP437_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP437_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP437", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP437_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP737_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP737']"
		[Register ("CP737")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp737 {
			get {
				if (CommandBuilderCodePageType.CP737_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP737_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP737", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP737_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The C# property names only replace the leading CP with Cp. The digits are carried over
		/// unchanged from the Java names used in the lookups.
		/// </summary>
		static IntPtr CP772_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP772']"
		[Register ("CP772")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp772 {
			get {
				if (CommandBuilderCodePageType.CP772_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP772_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP772", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP772_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP774_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP774']"
		[Register ("CP774")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp774 {
			get {
				if (CommandBuilderCodePageType.CP774_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP774_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP774", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP774_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP851_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP851']"
		[Register ("CP851")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp851 {
			get {
				if (CommandBuilderCodePageType.CP851_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP851_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP851", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP851_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP852_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP852']"
		[Register ("CP852")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp852 {
			get {
				if (CommandBuilderCodePageType.CP852_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP852_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP852", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP852_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP855_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP855']"
		[Register ("CP855")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp855 {
			get {
				if (CommandBuilderCodePageType.CP855_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP855_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP855", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP855_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The cached IDs are only meaningful with the class handle they were resolved against.
		/// Every lookup and read in these getters uses class_ref, so IDs and handle always refer to
		/// the same Java class.
		/// </summary>
		static IntPtr CP857_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP857']"
		[Register ("CP857")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp857 {
			get {
				if (CommandBuilderCodePageType.CP857_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP857_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP857", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP857_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP858_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP858']"
		[Register ("CP858")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp858 {
			get {
				if (CommandBuilderCodePageType.CP858_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP858_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP858", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP858_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP860_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP860']"
		[Register ("CP860")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp860 {
			get {
				if (CommandBuilderCodePageType.CP860_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP860_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP860", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP860_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP861_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP861']"
		[Register ("CP861")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp861 {
			get {
				if (CommandBuilderCodePageType.CP861_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP861_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP861", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP861_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP862_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP862']"
		[Register ("CP862")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp862 {
			get {
				if (CommandBuilderCodePageType.CP862_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP862_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP862", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP862_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP863_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP863']"
		[Register ("CP863")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp863 {
			get {
				if (CommandBuilderCodePageType.CP863_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP863_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP863", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP863_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP864_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP864']"
		[Register ("CP864")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp864 {
			get {
				if (CommandBuilderCodePageType.CP864_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP864_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP864", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP864_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP865_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP865']"
		[Register ("CP865")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp865 {
			get {
				if (CommandBuilderCodePageType.CP865_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP865_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP865", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP865_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP866_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP866']"
		[Register ("CP866")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp866 {
			get {
				if (CommandBuilderCodePageType.CP866_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP866_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP866", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP866_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP869_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP869']"
		[Register ("CP869")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp869 {
			get {
				if (CommandBuilderCodePageType.CP869_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP869_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP869", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP869_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The order of properties in this C# class does not define any ordering of the constants.
		/// The ordering that Values returns comes from the Java enum itself.
		/// </summary>
		static IntPtr CP874_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP874']"
		[Register ("CP874")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp874 {
			get {
				if (CommandBuilderCodePageType.CP874_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP874_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP874", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP874_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP928_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP928']"
		[Register ("CP928")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp928 {
			get {
				if (CommandBuilderCodePageType.CP928_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP928_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP928", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP928_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP932_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP932']"
		[Register ("CP932")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp932 {
			get {
				if (CommandBuilderCodePageType.CP932_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP932_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP932", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP932_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr CP998_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP998']"
		[Register ("CP998")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp998 {
			get {
				if (CommandBuilderCodePageType.CP998_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP998_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP998", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP998_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Field ID for CP999. Like every other ID field here, it is only read and written by its
		/// own property's getter.
		/// </summary>
		static IntPtr CP999_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='CP999']"
		[Register ("CP999")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Cp999 {
			get {
				if (CommandBuilderCodePageType.CP999_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.CP999_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CP999", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.CP999_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached ID for UTF8. The C# property is spelled Utf8, but only the strings given to
		/// Register and GetStaticFieldID reach Java, so the C# spelling is free to differ.
		/// </summary>
		static IntPtr UTF8_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/field[@name='UTF8']"
		[Register ("UTF8")]
		public static global::Com.Mivadex.Starioextension.CommandBuilderCodePageType Utf8 {
			get {
				if (CommandBuilderCodePageType.UTF8_jfieldId == System.IntPtr.Zero)
					CommandBuilderCodePageType.UTF8_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UTF8", "Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
				// As in the other getters, the wrapper returned for Utf8 owns nothing beyond what
				// GetObject took over from the transferred local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.GetStaticObjectField (class_ref, CommandBuilderCodePageType.UTF8_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Slot passed by reference to FindClass. It starts at zero; FindClass stores the resolved
		/// class handle in it, and later calls return that stored handle instead of searching by
		/// name again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Single source of the Java class handle for every field ID, method ID, static field read
		/// and static method call in this class.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// The class name uses slashes and a $ before the nested type, which is the JNI
				// form of the name. A dotted Java source name would not be found here.
				return JNIEnv.FindClass ("com/starmicronics/starioextension/ICommandBuilder$CodePageType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reports to the Java.Lang.Object base class which Java class this binding stands for.
		/// Returning class_ref keeps it identical to the handle used for all member lookups.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Paired with ThresholdClass, this reports the managed type that corresponds to that Java
		/// class.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (CommandBuilderCodePageType); }
		}

		/// <summary>
		/// The only constructor. It is internal and wraps an existing Java reference with the given
		/// ownership mode, so managed code cannot create new constants; instances only arise by
		/// wrapping references that Java returns.
		/// </summary>
		internal CommandBuilderCodePageType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached JNI method ID for the static valueOf(String). It stays zero until the first
		/// ValueOf call.
		/// </summary>
		static IntPtr id_valueOf_Ljava_lang_String_;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderCodePageType ValueOf (string p0)
		{
			// Same lazy pattern as the field IDs. The method signature string must match the Java
			// method exactly, or the lookup fails and the ID stays zero for a retry on the next
			// call.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
			// Converts the managed string into a new Java string held as a local reference. That
			// reference belongs to this method, which is why it is released in the finally block.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				// One JValue slot for the single argument, allocated on the stack. This stack
				// allocation is why the method is marked unsafe, and the buffer is only valid
				// until the method returns.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// Java's valueOf matches the exact constant name. ValueOf("CP1252") returns the
				// same constant as the Cp1252 property. ValueOf("Cp1252") has no match, so Java
				// throws IllegalArgumentException and it surfaces as a managed exception.
				var __rm = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Starioextension.CommandBuilderCodePageType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __rm;
			} finally {
				// Runs whether or not the Java call throws, so failed name lookups still release
				// the temporary Java string and do not grow the local reference table.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached JNI method ID for the static values() method, filled on the first Values call.
		/// </summary>
		static IntPtr id_values;


		// Metadata.xml XPath method reference: path="/api/package[@name='com.starmicronics.starioextension']/class[@name='ICommandBuilder.CodePageType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;", "")]
		public static unsafe global::Com.Mivadex.Starioextension.CommandBuilderCodePageType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/starmicronics/starioextension/ICommandBuilder$CodePageType;");
			try {
				// Java's values() returns a newly created array of all the enum's constants in
				// Java declaration order. GetArray takes ownership of that array's local reference
				// and converts it into a managed array of wrappers, so every call crosses JNI and
				// allocates a new managed array.
				return (CommandBuilderCodePageType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (CommandBuilderCodePageType));
			} finally {
			}
		}

	}
}
