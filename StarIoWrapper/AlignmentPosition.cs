/*
 * Lists the three horizontal alignment choices taken by the command builder.
 */
namespace StarIoWrapper {
    public enum AlignmentPosition { Left, Center, Right }
}
