/*
 * Names the barcode symbologies that the builder's barcode append methods accept.
 */
namespace StarIoWrapper {
    public enum BarcodeSymbology { UPCE, UPCA, JAN8, JAN13, Code39, ITF, Code128, Code93, NW7 }
}
