/*
 * Adapts a status object of the imported library's StarPrinterStatus type to the IPrinterStatus
 * interface. The constructor stores the given object, and every property getter forwards to the
 * wrapped object's member of the same name on each read. Nothing is cached or converted here.
 * Values therefore follow whatever the wrapped object reports at the moment each property is read.
 */
using Com.Mivadex.Stario;

namespace StarIoWrapper {
    public class PrinterStatus : IPrinterStatus {
        /// <summary>
        /// Wrapped status source; it is set once in the constructor, read by every getter, and
        /// never reassigned in this class.
        /// </summary>
        private StarPrinterStatus starPrinterStatus;

        /// <summary>
        /// There is no null check: a null argument is stored, and the first property read then
        /// throws NullReferenceException.
        /// </summary>
        public PrinterStatus(StarPrinterStatus starPrinterStatus) {
            this.starPrinterStatus = starPrinterStatus;
        }

        /// <summary>
        /// Each flag getter is a one-line pass-through with no transformation.
        /// </summary>
        public bool BlackMarkError { get { return starPrinterStatus.BlackMarkError; } }
        public bool CompulsionSwitch { get { return starPrinterStatus.CompulsionSwitch; } }
        public bool CoverOpen { get { return starPrinterStatus.CoverOpen; } }
        public bool CutterError { get { return starPrinterStatus.CutterError; } }
        public bool EtbAvailable { get { return starPrinterStatus.EtbAvailable; } }
        /// <summary>
        /// Counters pass through as int, the same type IPrinterStatus declares, with no range
        /// check.
        /// </summary>
        public int EtbCounter { get { return starPrinterStatus.EtbCounter; } }
        public bool HeadThermistorError { get { return starPrinterStatus.HeadThermistorError; } }
        public bool HeadUpError { get { return starPrinterStatus.HeadUpError; } }
        public bool MechError { get { return starPrinterStatus.MechError; } }
        public bool Offline { get { return starPrinterStatus.Offline; } }
        public bool OverTemp { get { return starPrinterStatus.OverTemp; } }
        public bool PageModeCmdError { get { return starPrinterStatus.PageModeCmdError; } }
        public bool PeelerPaperPresent { get { return starPrinterStatus.PeelerPaperPresent; } }
        public bool PresenterPaperJamError { get { return starPrinterStatus.PresenterPaperJamError; } }
        public bool PresenterPaperPresent { get { return starPrinterStatus.PresenterPaperPresent; } }
        public int PresenterState { get { return starPrinterStatus.PresenterState; } }
        /// <summary>
        /// Raw returns whatever list the wrapped object's Raw yields, and RawLength is read on its
        /// own rather than computed from Raw's count.
        /// </summary>
        public System.Collections.Generic.IList<byte> Raw { get { return starPrinterStatus.Raw; } }
        public int RawLength { get { return starPrinterStatus.RawLength; } }
        public bool ReceiptBlackMarkDetection { get { return starPrinterStatus.ReceiptBlackMarkDetection; } }
        public bool ReceiptPaperEmpty { get { return starPrinterStatus.ReceiptPaperEmpty; } }
        public bool ReceiptPaperNearEmptyInner { get { return starPrinterStatus.ReceiptPaperNearEmptyInner; } }
        public bool ReceiptPaperNearEmptyOuter { get { return starPrinterStatus.ReceiptPaperNearEmptyOuter; } }
        public bool ReceiveBufferOverflow { get { return starPrinterStatus.ReceiveBufferOverflow; } }
        public bool SlipBOF { get { return starPrinterStatus.SlipBOF; } }
        public bool SlipCOF { get { return starPrinterStatus.SlipCOF; } }
        public bool SlipPaperPresent { get { return starPrinterStatus.SlipPaperPresent; } }
        public bool SlipTOF { get { return starPrinterStatus.SlipTOF; } }
        public bool StackerFull { get { return starPrinterStatus.StackerFull; } }
        public bool UnrecoverableError { get { return starPrinterStatus.UnrecoverableError; } }
        public bool ValidationPaperPresent { get { return starPrinterStatus.ValidationPaperPresent; } }
        public bool VoltageError { get { return starPrinterStatus.VoltageError; } }
    }
}
