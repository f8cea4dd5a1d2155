/*
 * Black mark settings, the sole argument of the builder's AppendBlackMark method.
 */
namespace StarIoWrapper {
    public enum BlackMarkType { Invalid, Valid, ValidWithDetection }
}
