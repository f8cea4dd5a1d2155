/*
 * QR code models No1 and No2, taken by the QR appends.
 */
namespace StarIoWrapper {
    public enum QrCodeModel { No1, No2 }
}
