/*
 * Two sound channels for AppendSound, optionally with a repeat count.
 */
namespace StarIoWrapper {
    public enum SoundChannel { No1, No2 }
}
