/*
 * Four rotations taken by bitmap appends and by the page mode methods.
 */
namespace StarIoWrapper {
    public enum BitmapConverterRotation { Normal, Right90, Left90, Rotate180 }
}
