/*
 * Four logo scalings, combining width and height doubling, for AppendLogo.
 */
namespace StarIoWrapper {
    public enum LogoSize { Normal, DoubleWidth, DoubleHeight, DoubleWidthDoubleHeight }
}
