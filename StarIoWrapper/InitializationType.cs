/*
 * Initialization kinds for AppendInitialization; Command is its only member.
 */
namespace StarIoWrapper {
    public enum InitializationType { Command }
}
