/*
 * Exposes the public fields of a Java printer-status object to C# as read/write properties, plus
 * its no-argument constructor and its clone method. Each property reaches the Java object through
 * JNI on every access: a per-field ID is looked up once against the class handle from class_ref,
 * cached in a static, and then used for every later get or set. The status values live only on the
 * Java side, and nothing is cached in managed fields. Construction either wraps an existing Java
 * reference or creates a new Java instance. Clone can be called from C# or from Java, and routes
 * calls so that managed overrides and the Java base implementation each run once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Views;
namespace Com.Mivadex.Stario {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']"
	[global::Android.Runtime.Register ("com/mivadex/stario/StarPrinterStatus", DoNotGenerateAcw=true)]
	public class StarPrinterStatus : global::Java.Lang.Object, global::Java.Lang.ICloneable {

		/// <summary>
		/// Cached JNI field ID for the boolean field read and written by BlackMarkError. It is
		/// IntPtr.Zero until the first get or set, and it is static because a field ID belongs to
		/// the class, not to one instance. Every property below has its own static of the same
		/// kind.
		/// </summary>
		static IntPtr blackMarkError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='blackMarkError']"
		[Register ("blackMarkError")]
		public bool BlackMarkError {
			get {
				// On the first access, the ID is still IntPtr.Zero, so GetFieldID resolves it by
				// name and the JNI signature "Z" (boolean) against class_ref and stores it. A
				// second access finds a non-zero ID and skips the lookup. The name and signature
				// must match the Java field exactly, or the lookup fails.
				if (blackMarkError_jfieldId == IntPtr.Zero)
					blackMarkError_jfieldId = JNIEnv.GetFieldID (class_ref, "blackMarkError", "Z");
				// Reads the current value straight from the Java object behind Handle. Two reads
				// can differ if Java code changes the field in between.
				return JNIEnv.GetBooleanField (Handle, blackMarkError_jfieldId);
			}
			set {
				// The getter and setter share one cached ID, so whichever runs first does the
				// lookup and the other reuses it.
				if (blackMarkError_jfieldId == IntPtr.Zero)
					blackMarkError_jfieldId = JNIEnv.GetFieldID (class_ref, "blackMarkError", "Z");
				// Writes straight into the Java field. The Java object sees the new value at once,
				// because no managed copy is kept.
				JNIEnv.SetField (Handle, blackMarkError_jfieldId, value);
			}
		}

		/// <summary>
		/// Same cached-ID pattern as BlackMarkError, using the boolean signature "Z".
		/// </summary>
		static IntPtr compulsionSwitch_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='compulsionSwitch']"
		[Register ("compulsionSwitch")]
		public bool CompulsionSwitch {
			get {
				if (compulsionSwitch_jfieldId == IntPtr.Zero)
					compulsionSwitch_jfieldId = JNIEnv.GetFieldID (class_ref, "compulsionSwitch", "Z");
				// Like every boolean getter here, this returns the live Java value on each call.
				return JNIEnv.GetBooleanField (Handle, compulsionSwitch_jfieldId);
			}
			set {
				if (compulsionSwitch_jfieldId == IntPtr.Zero)
					compulsionSwitch_jfieldId = JNIEnv.GetFieldID (class_ref, "compulsionSwitch", "Z");
				JNIEnv.SetField (Handle, compulsionSwitch_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for CoverOpen, filled on first use by either accessor.
		/// </summary>
		static IntPtr coverOpen_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='coverOpen']"
		[Register ("coverOpen")]
		public bool CoverOpen {
			get {
				if (coverOpen_jfieldId == IntPtr.Zero)
					coverOpen_jfieldId = JNIEnv.GetFieldID (class_ref, "coverOpen", "Z");
				return JNIEnv.GetBooleanField (Handle, coverOpen_jfieldId);
			}
			set {
				if (coverOpen_jfieldId == IntPtr.Zero)
					coverOpen_jfieldId = JNIEnv.GetFieldID (class_ref, "coverOpen", "Z");
				JNIEnv.SetField (Handle, coverOpen_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for CutterError, following the same lazy lookup.
		/// </summary>
		static IntPtr cutterError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='cutterError']"
		[Register ("cutterError")]
		public bool CutterError {
			get {
				if (cutterError_jfieldId == IntPtr.Zero)
					cutterError_jfieldId = JNIEnv.GetFieldID (class_ref, "cutterError", "Z");
				return JNIEnv.GetBooleanField (Handle, cutterError_jfieldId);
			}
			set {
				if (cutterError_jfieldId == IntPtr.Zero)
					cutterError_jfieldId = JNIEnv.GetFieldID (class_ref, "cutterError", "Z");
				JNIEnv.SetField (Handle, cutterError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for EtbAvailable, using the boolean signature "Z".
		/// </summary>
		static IntPtr etbAvailable_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='etbAvailable']"
		[Register ("etbAvailable")]
		public bool EtbAvailable {
			get {
				if (etbAvailable_jfieldId == IntPtr.Zero)
					etbAvailable_jfieldId = JNIEnv.GetFieldID (class_ref, "etbAvailable", "Z");
				return JNIEnv.GetBooleanField (Handle, etbAvailable_jfieldId);
			}
			set {
				if (etbAvailable_jfieldId == IntPtr.Zero)
					etbAvailable_jfieldId = JNIEnv.GetFieldID (class_ref, "etbAvailable", "Z");
				JNIEnv.SetField (Handle, etbAvailable_jfieldId, value);
			}
		}

		/// <summary>
		/// Cache for an int field. Its lookup uses the JNI signature "I" instead of "Z", and the
		/// value is read with GetIntField.
		/// </summary>
		static IntPtr etbCounter_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='etbCounter']"
		[Register ("etbCounter")]
		public int EtbCounter {
			get {
				if (etbCounter_jfieldId == IntPtr.Zero)
					etbCounter_jfieldId = JNIEnv.GetFieldID (class_ref, "etbCounter", "I");
				// Returns the Java int unchanged. No range check or interpretation is applied on
				// this side.
				return JNIEnv.GetIntField (Handle, etbCounter_jfieldId);
			}
			set {
				if (etbCounter_jfieldId == IntPtr.Zero)
					etbCounter_jfieldId = JNIEnv.GetFieldID (class_ref, "etbCounter", "I");
				// Passes the C# int straight through. Any value, including negatives, is stored as
				// given.
				JNIEnv.SetField (Handle, etbCounter_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for HeadThermistorError, filled lazily like the others.
		/// </summary>
		static IntPtr headThermistorError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='headThermistorError']"
		[Register ("headThermistorError")]
		public bool HeadThermistorError {
			get {
				if (headThermistorError_jfieldId == IntPtr.Zero)
					headThermistorError_jfieldId = JNIEnv.GetFieldID (class_ref, "headThermistorError", "Z");
				return JNIEnv.GetBooleanField (Handle, headThermistorError_jfieldId);
			}
			set {
				if (headThermistorError_jfieldId == IntPtr.Zero)
					headThermistorError_jfieldId = JNIEnv.GetFieldID (class_ref, "headThermistorError", "Z");
				JNIEnv.SetField (Handle, headThermistorError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for HeadUpError.
		/// </summary>
		static IntPtr headUpError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='headUpError']"
		[Register ("headUpError")]
		public bool HeadUpError {
			get {
				if (headUpError_jfieldId == IntPtr.Zero)
					headUpError_jfieldId = JNIEnv.GetFieldID (class_ref, "headUpError", "Z");
				return JNIEnv.GetBooleanField (Handle, headUpError_jfieldId);
			}
			set {
				if (headUpError_jfieldId == IntPtr.Zero)
					headUpError_jfieldId = JNIEnv.GetFieldID (class_ref, "headUpError", "Z");
				JNIEnv.SetField (Handle, headUpError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for MechError.
		/// </summary>
		static IntPtr mechError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='mechError']"
		[Register ("mechError")]
		public bool MechError {
			get {
				if (mechError_jfieldId == IntPtr.Zero)
					mechError_jfieldId = JNIEnv.GetFieldID (class_ref, "mechError", "Z");
				return JNIEnv.GetBooleanField (Handle, mechError_jfieldId);
			}
			set {
				if (mechError_jfieldId == IntPtr.Zero)
					mechError_jfieldId = JNIEnv.GetFieldID (class_ref, "mechError", "Z");
				JNIEnv.SetField (Handle, mechError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for Offline.
		/// </summary>
		static IntPtr offline_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='offline']"
		[Register ("offline")]
		public bool Offline {
			get {
				if (offline_jfieldId == IntPtr.Zero)
					offline_jfieldId = JNIEnv.GetFieldID (class_ref, "offline", "Z");
				return JNIEnv.GetBooleanField (Handle, offline_jfieldId);
			}
			set {
				if (offline_jfieldId == IntPtr.Zero)
					offline_jfieldId = JNIEnv.GetFieldID (class_ref, "offline", "Z");
				JNIEnv.SetField (Handle, offline_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for OverTemp.
		/// </summary>
		static IntPtr overTemp_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='overTemp']"
		[Register ("overTemp")]
		public bool OverTemp {
			get {
				if (overTemp_jfieldId == IntPtr.Zero)
					overTemp_jfieldId = JNIEnv.GetFieldID (class_ref, "overTemp", "Z");
				return JNIEnv.GetBooleanField (Handle, overTemp_jfieldId);
			}
			set {
				if (overTemp_jfieldId == IntPtr.Zero)
					overTemp_jfieldId = JNIEnv.GetFieldID (class_ref, "overTemp", "Z");
				JNIEnv.SetField (Handle, overTemp_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for PageModeCmdError.
		/// </summary>
		static IntPtr pageModeCmdError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='pageModeCmdError']"
		[Register ("pageModeCmdError")]
		public bool PageModeCmdError {
			get {
				if (pageModeCmdError_jfieldId == IntPtr.Zero)
					pageModeCmdError_jfieldId = JNIEnv.GetFieldID (class_ref, "pageModeCmdError", "Z");
				return JNIEnv.GetBooleanField (Handle, pageModeCmdError_jfieldId);
			}
			set {
				if (pageModeCmdError_jfieldId == IntPtr.Zero)
					pageModeCmdError_jfieldId = JNIEnv.GetFieldID (class_ref, "pageModeCmdError", "Z");
				JNIEnv.SetField (Handle, pageModeCmdError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for PeelerPaperPresent.
		/// </summary>
		static IntPtr peelerPaperPresent_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='peelerPaperPresent']"
		[Register ("peelerPaperPresent")]
		public bool PeelerPaperPresent {
			get {
				if (peelerPaperPresent_jfieldId == IntPtr.Zero)
					peelerPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "peelerPaperPresent", "Z");
				return JNIEnv.GetBooleanField (Handle, peelerPaperPresent_jfieldId);
			}
			set {
				if (peelerPaperPresent_jfieldId == IntPtr.Zero)
					peelerPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "peelerPaperPresent", "Z");
				JNIEnv.SetField (Handle, peelerPaperPresent_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for PresenterPaperJamError.
		/// </summary>
		static IntPtr presenterPaperJamError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='presenterPaperJamError']"
		[Register ("presenterPaperJamError")]
		public bool PresenterPaperJamError {
			get {
				if (presenterPaperJamError_jfieldId == IntPtr.Zero)
					presenterPaperJamError_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterPaperJamError", "Z");
				return JNIEnv.GetBooleanField (Handle, presenterPaperJamError_jfieldId);
			}
			set {
				if (presenterPaperJamError_jfieldId == IntPtr.Zero)
					presenterPaperJamError_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterPaperJamError", "Z");
				JNIEnv.SetField (Handle, presenterPaperJamError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for PresenterPaperPresent.
		/// </summary>
		static IntPtr presenterPaperPresent_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='presenterPaperPresent']"
		[Register ("presenterPaperPresent")]
		public bool PresenterPaperPresent {
			get {
				if (presenterPaperPresent_jfieldId == IntPtr.Zero)
					presenterPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterPaperPresent", "Z");
				return JNIEnv.GetBooleanField (Handle, presenterPaperPresent_jfieldId);
			}
			set {
				if (presenterPaperPresent_jfieldId == IntPtr.Zero)
					presenterPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterPaperPresent", "Z");
				JNIEnv.SetField (Handle, presenterPaperPresent_jfieldId, value);
			}
		}

		/// <summary>
		/// Cache for the second int field. Like EtbCounter, it uses signature "I".
		/// </summary>
		static IntPtr presenterState_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='presenterState']"
		[Register ("presenterState")]
		public int PresenterState {
			get {
				if (presenterState_jfieldId == IntPtr.Zero)
					presenterState_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterState", "I");
				// The int is returned as stored in Java. This class defines no named values for
				// it.
				return JNIEnv.GetIntField (Handle, presenterState_jfieldId);
			}
			set {
				if (presenterState_jfieldId == IntPtr.Zero)
					presenterState_jfieldId = JNIEnv.GetFieldID (class_ref, "presenterState", "I");
				JNIEnv.SetField (Handle, presenterState_jfieldId, value);
			}
		}

		/// <summary>
		/// Cache for the only reference-typed field, a Java byte array with JNI signature "[B".
		/// </summary>
		static IntPtr raw_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='raw']"
		[Register ("raw")]
		public global::System.Collections.Generic.IList<byte> Raw {
			get {
				if (raw_jfieldId == IntPtr.Zero)
					raw_jfieldId = JNIEnv.GetFieldID (class_ref, "raw", "[B");
				// GetObjectField yields a new local reference to the Java array. Passing
				// TransferLocalRef hands ownership of that reference to FromJniHandle, so this
				// getter does not delete it itself.
				return global::Android.Runtime.JavaArray<byte>.FromJniHandle (JNIEnv.GetObjectField (Handle, raw_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (raw_jfieldId == IntPtr.Zero)
					raw_jfieldId = JNIEnv.GetFieldID (class_ref, "raw", "[B");
				// Builds a local JNI reference to a Java byte array from the given list, so that
				// it can be stored into the field.
				IntPtr native_value = global::Android.Runtime.JavaArray<byte>.ToLocalJniHandle (value);
				try {
					// After SetField, the Java object holds its own reference to the array. That
					// makes the local reference unnecessary from this point on.
					JNIEnv.SetField (Handle, raw_jfieldId, native_value);
				} finally {
					// Runs in finally so the local reference is released even if SetField throws.
					// Without it, repeated sets would accumulate local references in the current
					// JNI frame.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cache for an int field separate from Raw. This class reads and writes the two
		/// independently and never derives one from the other.
		/// </summary>
		static IntPtr rawLength_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='rawLength']"
		[Register ("rawLength")]
		public int RawLength {
			get {
				if (rawLength_jfieldId == IntPtr.Zero)
					rawLength_jfieldId = JNIEnv.GetFieldID (class_ref, "rawLength", "I");
				// Returns the stored int. It is not computed from the current length of Raw.
				return JNIEnv.GetIntField (Handle, rawLength_jfieldId);
			}
			set {
				if (rawLength_jfieldId == IntPtr.Zero)
					rawLength_jfieldId = JNIEnv.GetFieldID (class_ref, "rawLength", "I");
				JNIEnv.SetField (Handle, rawLength_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ReceiptBlackMarkDetection.
		/// </summary>
		static IntPtr receiptBlackMarkDetection_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='receiptBlackMarkDetection']"
		[Register ("receiptBlackMarkDetection")]
		public bool ReceiptBlackMarkDetection {
			get {
				if (receiptBlackMarkDetection_jfieldId == IntPtr.Zero)
					receiptBlackMarkDetection_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptBlackMarkDetection", "Z");
				return JNIEnv.GetBooleanField (Handle, receiptBlackMarkDetection_jfieldId);
			}
			set {
				if (receiptBlackMarkDetection_jfieldId == IntPtr.Zero)
					receiptBlackMarkDetection_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptBlackMarkDetection", "Z");
				JNIEnv.SetField (Handle, receiptBlackMarkDetection_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ReceiptPaperEmpty.
		/// </summary>
		static IntPtr receiptPaperEmpty_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='receiptPaperEmpty']"
		[Register ("receiptPaperEmpty")]
		public bool ReceiptPaperEmpty {
			get {
				if (receiptPaperEmpty_jfieldId == IntPtr.Zero)
					receiptPaperEmpty_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperEmpty", "Z");
				return JNIEnv.GetBooleanField (Handle, receiptPaperEmpty_jfieldId);
			}
			set {
				if (receiptPaperEmpty_jfieldId == IntPtr.Zero)
					receiptPaperEmpty_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperEmpty", "Z");
				JNIEnv.SetField (Handle, receiptPaperEmpty_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ReceiptPaperNearEmptyInner.
		/// </summary>
		static IntPtr receiptPaperNearEmptyInner_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='receiptPaperNearEmptyInner']"
		[Register ("receiptPaperNearEmptyInner")]
		public bool ReceiptPaperNearEmptyInner {
			get {
				if (receiptPaperNearEmptyInner_jfieldId == IntPtr.Zero)
					receiptPaperNearEmptyInner_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperNearEmptyInner", "Z");
				return JNIEnv.GetBooleanField (Handle, receiptPaperNearEmptyInner_jfieldId);
			}
			set {
				if (receiptPaperNearEmptyInner_jfieldId == IntPtr.Zero)
					receiptPaperNearEmptyInner_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperNearEmptyInner", "Z");
				JNIEnv.SetField (Handle, receiptPaperNearEmptyInner_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ReceiptPaperNearEmptyOuter.
		/// </summary>
		static IntPtr receiptPaperNearEmptyOuter_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='receiptPaperNearEmptyOuter']"
		[Register ("receiptPaperNearEmptyOuter")]
		public bool ReceiptPaperNearEmptyOuter {
			get {
				if (receiptPaperNearEmptyOuter_jfieldId == IntPtr.Zero)
					receiptPaperNearEmptyOuter_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperNearEmptyOuter", "Z");
				return JNIEnv.GetBooleanField (Handle, receiptPaperNearEmptyOuter_jfieldId);
			}
			set {
				if (receiptPaperNearEmptyOuter_jfieldId == IntPtr.Zero)
					receiptPaperNearEmptyOuter_jfieldId = JNIEnv.GetFieldID (class_ref, "receiptPaperNearEmptyOuter", "Z");
				JNIEnv.SetField (Handle, receiptPaperNearEmptyOuter_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ReceiveBufferOverflow.
		/// </summary>
		static IntPtr receiveBufferOverflow_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='receiveBufferOverflow']"
		[Register ("receiveBufferOverflow")]
		public bool ReceiveBufferOverflow {
			get {
				if (receiveBufferOverflow_jfieldId == IntPtr.Zero)
					receiveBufferOverflow_jfieldId = JNIEnv.GetFieldID (class_ref, "receiveBufferOverflow", "Z");
				return JNIEnv.GetBooleanField (Handle, receiveBufferOverflow_jfieldId);
			}
			set {
				if (receiveBufferOverflow_jfieldId == IntPtr.Zero)
					receiveBufferOverflow_jfieldId = JNIEnv.GetFieldID (class_ref, "receiveBufferOverflow", "Z");
				JNIEnv.SetField (Handle, receiveBufferOverflow_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for SlipBOF, resolved by its exact Java name "slipBOF".
		/// </summary>
		static IntPtr slipBOF_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='slipBOF']"
		[Register ("slipBOF")]
		public bool SlipBOF {
			get {
				if (slipBOF_jfieldId == IntPtr.Zero)
					slipBOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipBOF", "Z");
				return JNIEnv.GetBooleanField (Handle, slipBOF_jfieldId);
			}
			set {
				if (slipBOF_jfieldId == IntPtr.Zero)
					slipBOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipBOF", "Z");
				JNIEnv.SetField (Handle, slipBOF_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for SlipCOF.
		/// </summary>
		static IntPtr slipCOF_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='slipCOF']"
		[Register ("slipCOF")]
		public bool SlipCOF {
			get {
				if (slipCOF_jfieldId == IntPtr.Zero)
					slipCOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipCOF", "Z");
				return JNIEnv.GetBooleanField (Handle, slipCOF_jfieldId);
			}
			set {
				if (slipCOF_jfieldId == IntPtr.Zero)
					slipCOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipCOF", "Z");
				JNIEnv.SetField (Handle, slipCOF_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for SlipPaperPresent.
		/// </summary>
		static IntPtr slipPaperPresent_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='slipPaperPresent']"
		[Register ("slipPaperPresent")]
		public bool SlipPaperPresent {
			get {
				if (slipPaperPresent_jfieldId == IntPtr.Zero)
					slipPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "slipPaperPresent", "Z");
				return JNIEnv.GetBooleanField (Handle, slipPaperPresent_jfieldId);
			}
			set {
				if (slipPaperPresent_jfieldId == IntPtr.Zero)
					slipPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "slipPaperPresent", "Z");
				JNIEnv.SetField (Handle, slipPaperPresent_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for SlipTOF.
		/// </summary>
		static IntPtr slipTOF_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='slipTOF']"
		[Register ("slipTOF")]
		public bool SlipTOF {
			get {
				if (slipTOF_jfieldId == IntPtr.Zero)
					slipTOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipTOF", "Z");
				return JNIEnv.GetBooleanField (Handle, slipTOF_jfieldId);
			}
			set {
				if (slipTOF_jfieldId == IntPtr.Zero)
					slipTOF_jfieldId = JNIEnv.GetFieldID (class_ref, "slipTOF", "Z");
				JNIEnv.SetField (Handle, slipTOF_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for StackerFull.
		/// </summary>
		static IntPtr stackerFull_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='stackerFull']"
		[Register ("stackerFull")]
		public bool StackerFull {
			get {
				if (stackerFull_jfieldId == IntPtr.Zero)
					stackerFull_jfieldId = JNIEnv.GetFieldID (class_ref, "stackerFull", "Z");
				return JNIEnv.GetBooleanField (Handle, stackerFull_jfieldId);
			}
			set {
				if (stackerFull_jfieldId == IntPtr.Zero)
					stackerFull_jfieldId = JNIEnv.GetFieldID (class_ref, "stackerFull", "Z");
				JNIEnv.SetField (Handle, stackerFull_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for UnrecoverableError.
		/// </summary>
		static IntPtr unrecoverableError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='unrecoverableError']"
		[Register ("unrecoverableError")]
		public bool UnrecoverableError {
			get {
				if (unrecoverableError_jfieldId == IntPtr.Zero)
					unrecoverableError_jfieldId = JNIEnv.GetFieldID (class_ref, "unrecoverableError", "Z");
				return JNIEnv.GetBooleanField (Handle, unrecoverableError_jfieldId);
			}
			set {
				if (unrecoverableError_jfieldId == IntPtr.Zero)
					unrecoverableError_jfieldId = JNIEnv.GetFieldID (class_ref, "unrecoverableError", "Z");
				JNIEnv.SetField (Handle, unrecoverableError_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for ValidationPaperPresent.
		/// </summary>
		static IntPtr validationPaperPresent_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='validationPaperPresent']"
		[Register ("validationPaperPresent")]
		public bool ValidationPaperPresent {
			get {
				if (validationPaperPresent_jfieldId == IntPtr.Zero)
					validationPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "validationPaperPresent", "Z");
				return JNIEnv.GetBooleanField (Handle, validationPaperPresent_jfieldId);
			}
			set {
				if (validationPaperPresent_jfieldId == IntPtr.Zero)
					validationPaperPresent_jfieldId = JNIEnv.GetFieldID (class_ref, "validationPaperPresent", "Z");
				JNIEnv.SetField (Handle, validationPaperPresent_jfieldId, value);
			}
		}

		/// <summary>
		/// Field ID cache for VoltageError, the last of the boolean fields.
		/// </summary>
		static IntPtr voltageError_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/field[@name='voltageError']"
		[Register ("voltageError")]
		public bool VoltageError {
			get {
				if (voltageError_jfieldId == IntPtr.Zero)
					voltageError_jfieldId = JNIEnv.GetFieldID (class_ref, "voltageError", "Z");
				return JNIEnv.GetBooleanField (Handle, voltageError_jfieldId);
			}
			set {
				if (voltageError_jfieldId == IntPtr.Zero)
					voltageError_jfieldId = JNIEnv.GetFieldID (class_ref, "voltageError", "Z");
				JNIEnv.SetField (Handle, voltageError_jfieldId, value);
			}
		}

		/// <summary>
		/// Holds the Java class handle once FindClass has found it. It is shared by every field and
		/// method ID lookup in this class.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every GetFieldID and GetMethodID call above goes through this property, so the class
		/// must be resolvable before any property is touched.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// FindClass takes java_class_handle by ref. It fills the handle on the first call
				// and returns the stored handle on later calls.
				return JNIEnv.FindClass ("com/mivadex/stario/StarPrinterStatus", ref java_class_handle);
			}
		}

		/// <summary>
		/// Gives the base class the Java class that counts as this type's own. Clone uses it as the
		/// target of its nonvirtual call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The managed type that Clone compares against GetType() to decide between a virtual and a
		/// nonvirtual Java call.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (StarPrinterStatus); }
		}

		/// <summary>
		/// Wraps an existing Java object without creating a new one. The transfer argument says
		/// whether this wrapper takes over the given reference. n_Clone depends on this path when
		/// GetObject surfaces a Java instance.
		/// </summary>
		protected StarPrinterStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached method ID for the Java no-argument constructor. It is only used when the exact
		/// type being built is StarPrinterStatus.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/constructor[@name='StarPrinterStatus' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public StarPrinterStatus () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the base constructor already bound a Java object, no second instance is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a C# subclass, the Java object must be an instance of that subclass's own
				// Java peer, not of the base class. Otherwise Java calls would not reach the
				// subclass's overrides.
				if (GetType () != typeof (StarPrinterStatus)) {
					// StartCreateInstance creates the Java object for the runtime type and
					// signature "()V". TransferLocalRef hands the returned local reference to this
					// wrapper.
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// Runs the Java no-argument constructor on the object just created. Returning
					// here skips the base-class path below.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}
				// The exact-type path resolves "<init>" with signature "()V" once and reuses it
				// for later constructions.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// Allocates a StarPrinterStatus instance through the cached constructor ID, and
				// this wrapper takes ownership of the returned reference.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				// Completes construction by invoking the constructor on the allocated object. The
				// handle is valid before this call, because SetHandle ran first.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Delegate wrapping n_Clone. It is created lazily, and once created it is reused for every
		/// later request.
		/// </summary>
		static Delegate cb_clone;
#pragma warning disable 0169
		/// <summary>
		/// Named in Clone's Register attribute, so the runtime calls it to get the native callback
		/// for Java clone calls on objects whose managed type overrides Clone.
		/// </summary>
		static Delegate GetCloneHandler ()
		{
			// Builds the delegate only once. A second call returns the same instance.
			if (cb_clone == null)
				cb_clone = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Clone);
			return cb_clone;
		}

		/// <summary>
		/// Entry point when Java code calls clone on an object backed by a managed subclass. jnienv
		/// and native__this come from the JNI call.
		/// </summary>
		static IntPtr n_Clone (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the reference to this belongs to the Java caller.
			// Taking ownership here could release it while Java still uses it.
			global::Com.Mivadex.Stario.StarPrinterStatus __this = global::Java.Lang.Object.GetObject<global::Com.Mivadex.Stario.StarPrinterStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual Clone, so a managed override runs. The result is converted to a
			// new local reference that Java receives as its return value.
			return JNIEnv.ToLocalJniHandle (__this.Clone ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID of Java clone with signature "()Ljava/lang/Object;". It is used on the
		/// exact-type path of Clone.
		/// </summary>
		static IntPtr id_clone;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.stario']/class[@name='StarPrinterStatus']/method[@name='clone' and count(parameter)=0]"
		[Register ("clone", "()Ljava/lang/Object;", "GetCloneHandler")]
		public unsafe virtual global::Java.Lang.Object Clone ()
		{
			// The method ID is resolved on the first call and then reused.
			if (id_clone == IntPtr.Zero)
				id_clone = JNIEnv.GetMethodID (class_ref, "clone", "()Ljava/lang/Object;");
			// For an exact StarPrinterStatus, a normal virtual call is made. For a subclass, such
			// as one whose Clone override calls base.Clone, GetType() differs from ThresholdType,
			// so the else branch calls the Java base clone nonvirtually. A virtual call there
			// would go back through n_Clone into the override and recurse. Both branches wrap the
			// returned local reference with TransferLocalRef.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (Handle, id_clone), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "clone", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
		}

	}
}
