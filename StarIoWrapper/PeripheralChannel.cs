/*
 * Two peripheral channels that AppendPeripheral addresses, optionally with a time.
 */
namespace StarIoWrapper {
    public enum PeripheralChannel { No1, No2 }
}
