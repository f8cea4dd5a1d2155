using Com.Mivadex.Starioextension;
using StarIoWrapper;

namespace BrineRex.Peripherals
{
    public static class CashDrawerFunctions
    {
        /// <summary>
        /// A document that only pulses the drawer on the given peripheral channel and prints nothing.
        /// </summary>
        public static byte[] CreateData(StarIoExtEmulation emulation, PeripheralChannel channel)
        {
            var builder = PrinterFunctions.CreateCommandBuilder(emulation);
            builder.BeginDocument();
            builder.AppendPeripheral(channel == PeripheralChannel.No2 ? CommandBuilderPeripheralChannel.No2 : CommandBuilderPeripheralChannel.No1);
            builder.EndDocument();
            return builder.GetCommands();
        }
    }
}
