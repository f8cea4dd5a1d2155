/*
 * Nine width modes passed as the width argument of barcode appends.
 */
namespace StarIoWrapper {
    public enum BarcodeWidth { Mode1, Mode2, Mode3, Mode4, Mode5, Mode6, Mode7, Mode8, Mode9 }
}
