/*
 * Drives a Star printer found over Bluetooth. OpenCashDrawer only pulses the drawer, while
 * PrintReceipt prints lines, feeds, cuts and can pulse the drawer in the same job. Each call
 * searches "BT:" ports afresh, replaces mPortList and uses the first port found; if none is found,
 * nothing happens. The opened port is stored in the port field, written inside a checked block
 * only when the printer reports online, and released in finally. Errors are swallowed, so callers
 * get no sign of failure.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Com.Mivadex.Stario;
using Com.Mivadex.Starioextension;
using BrineRex.Helpers;
using BrineRex.Interfaces;

namespace BrineRex.Droid.Helpers
{
    internal class StarMicronicService : IStarMicronicService
    {
        IList<PortInfo> mPortList;
        StarIOPort port;
        public void OpenCashDrawer()
        {
            if (mPortList == null)
            {
                mPortList = new List<PortInfo>();
            }

            mPortList = StarIOPort.SearchPrinter("BT:");

            if (mPortList.Count > 0)
            {
                try
                {
                    var portName = mPortList.FirstOrDefault()?.PortName;

                    // Opens the port with the "Portable" settings string and a 10000 ms timeout,
                    // the same as PrintReceipt.
                    port = StarIOPort.GetPort(portName, "Portable", 10000, Application.Context);

                    {
                        StarPrinterStatus status = port.BeginCheckedBlock();

                        if (!status.Offline)
                        {
                            // A document holding only a peripheral pulse on channel No1 opens the
                            // drawer without printing anything.
                            ICommandBuilder builder = StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarPRNT);
                            builder.BeginDocument();
                            builder.AppendPeripheral(CommandBuilderPeripheralChannel.No1);
                            builder.EndDocument();

                            // get printing data
                            byte[] commands = builder.GetCommands();

                            // send printing data
                            port.WritePort(commands, 0, commands.Length);

                            port.EndCheckedBlock();
                        }
                    }

                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // ReleasePort runs in finally, so the port is freed even when writing throws.
                    StarIOPort.ReleasePort(port);
                }
            }
        }

        public void PrintReceipt(PrintMessage message, bool openCashDrawer)
        {
            if (mPortList == null)
            {
                mPortList = new List<PortInfo>();
            }

            mPortList = StarIOPort.SearchPrinter("BT:");

            if (mPortList.Count > 0)
            {

                

                try
                {
                    var portName = mPortList.FirstOrDefault()?.PortName;
                    port = StarIOPort.GetPort(portName, "Portable", 10000, Application.Context);
               
                    {
                        StarPrinterStatus status = port.BeginCheckedBlock();

                        if (!status.Offline)
                        {
                            ICommandBuilder builder = StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarPRNT);
                            builder.BeginDocument();

                            // Each line's content is UTF-8 encoded, appended as raw bytes and
                            // ended with a line feed.
                            foreach (var printLine in message.PrintLines)
                            {
                                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(printLine.content);
                                builder.AppendRaw(buffer);
                                builder.AppendLineFeed();
                            }

                            // Four blank feeds follow the last line, then a partial cut with feed.
                            // If a drawer pulse is requested, it comes after the cut in the same
                            // document.
                            builder.AppendLineFeed();
                            builder.AppendLineFeed();
                            builder.AppendLineFeed();
                            builder.AppendLineFeed();

                            builder.AppendCutPaper(CommandBuilderCutPaperAction.PartialCutWithFeed);

                            if (openCashDrawer)
                            {
                                builder.AppendPeripheral(CommandBuilderPeripheralChannel.No1);
                            }

                            builder.EndDocument();

                            // get printing data
                            byte[] commands = builder.GetCommands();

                            // send printing data
                            port.WritePort(commands, 0, commands.Length);

                            var result = port.EndCheckedBlock().Offline;
                        }
                    }

                }
                catch
                {
                    // ignored
                }
                finally
                {
                    StarIOPort.ReleasePort(port);
                }
            }
        }
    }
}
