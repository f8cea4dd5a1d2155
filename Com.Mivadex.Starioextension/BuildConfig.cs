/*
 * Exposes a Java build-information class to managed code. The string and integer values are C#
 * constants, so they are copied into calling code when it is built. Debug is instead read from the
 * loaded Java class through JNI on every access. The Java class reference and the field and
 * constructor IDs are looked up on first use and kept in static fields that class_ref and the
 * members share.
 */
using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	/// <since version="?" />
	/// <java-name>com/mivadex/starioextension/BuildConfig</java-name>
	[global::Android.Runtime.Register ("com/mivadex/starioextension/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {

		/// <since version="?" />
		[global::Android.Runtime.Register ("APPLICATION_ID")]
		public const  string ApplicationId = "com.mivadex.starioextension";
	
		/// <since version="?" />
		[global::Android.Runtime.Register ("BUILD_TYPE")]
		public const  string BuildType = "debug";
	
		/// <since version="?" />
		static IntPtr DEBUG_jfieldId;

		/// <since version="?" />
		[global::Android.Runtime.Register ("DEBUG")]
		public static bool Debug {
			get {
				// Only the field ID is cached; the boolean itself (JNI type code "Z") is fetched
				// from the Java class on every call rather than stored.
				if (DEBUG_jfieldId == IntPtr.Zero)
					DEBUG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DEBUG", "Z");
				return JNIEnv.GetStaticBooleanField (class_ref, DEBUG_jfieldId);
			}
		}
	
		/// <since version="?" />
		[global::Android.Runtime.Register ("FLAVOR")]
		public const  string Flavor = "";
	
		/// <since version="?" />
		[global::Android.Runtime.Register ("VERSION_CODE")]
		public const  int VersionCode = 1;
	
		/// <since version="?" />
		[global::Android.Runtime.Register ("VERSION_NAME")]
		public const  string VersionName = "1.6.1";

		/// <summary>
		/// JNIEnv.FindClass fills this on the first class_ref call and reuses it afterward; every
		/// JNI lookup in this class depends on it.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/mivadex/starioextension/BuildConfig", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BuildConfig); }
		}

		/// <summary>Creates a new instance of this type, allocating an instance if needed.</summary>
		/// <since version="?" />
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public BuildConfig () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already attached to this wrapper, no second one is created.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "()V";
			try {
				if (GetType () != typeof (BuildConfig)) {
					var __o = JNIEnv.StartCreateInstance (GetType (), __id);
					SetHandle (__o, JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, __id);
					return;
				}

				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", __id);
				// The wrapper takes over the local reference returned by StartCreateInstance, and
				// FinishCreateInstance then runs the no-argument Java constructor found through
				// id_ctor.
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one, for when a Java reference must be
		/// turned into a managed BuildConfig.
		/// </summary>
		internal BuildConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
	}
}
