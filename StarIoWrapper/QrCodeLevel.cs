/*
 * Four QR error correction levels, L through H, for the QR appends.
 */
namespace StarIoWrapper {
    public enum QrCodeLevel { L, M, Q, H }
}
