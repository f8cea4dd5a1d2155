using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.Mivadex.Stario;
using StarIoWrapper;

namespace BrineRex.Peripherals
{
    /// <summary>
    /// Finds Star printers and sends them command bytes through StarIOPort.
    /// </summary>
    public static class Communication
    {
        /// <summary>
        /// The printers found for a target such as "BT:", "TCP:" or "USB:"; each PortName is what
        /// SendCommands opens.
        /// </summary>
        public static Task<IList<PortInfo>> SearchPrinterAsync(string target)
        {
            return Task.Run(() => StarIOPort.SearchPrinter(target));
        }

        /// <summary>
        /// Opens the port, writes the commands unless the printer is offline, and releases the port,
        /// off the calling thread; then calls callback on that background thread. Port errors are
        /// ignored, as in the platform's StarMicronicService.
        /// </summary>
        public static void SendCommands(byte[] commands, string portName, string portSettings, int timeout, Action<Result> callback)
        {
            Task.Run(() =>
            {
                StarIOPort port = null;
                try
                {
                    port = StarIOPort.GetPort(portName, portSettings, timeout);
                    IPrinterStatus status = new PrinterStatus(port.BeginCheckedBlock());
                    if (!status.Offline)
                    {
                        port.WritePort(commands, 0, commands.Length);
                        port.EndCheckedBlock();
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    if (port != null)
                        StarIOPort.ReleasePort(port);
                }
                callback(new Result());
            });
        }
    }
}
