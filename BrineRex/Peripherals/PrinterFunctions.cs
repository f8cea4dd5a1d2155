using System.Collections.Generic;
using System.Text;
using Com.Mivadex.Starioextension;
using StarIoWrapper;

namespace BrineRex.Peripherals
{
    public static class PrinterFunctions
    {
        /// <summary>
        /// The order details with the balance due; the payment, if any, is not printed.
        /// </summary>
        public static byte[] CreateUnpaidTextReceiptData(StarIoExtEmulation emulation, LocalizeReceipts localizeReceipts, bool utf8)
        {
            return CreateTextReceiptData(emulation, localizeReceipts.UnpaidTextReceiptLines(), utf8);
        }

        /// <summary>
        /// The order details with the total and the payment.
        /// </summary>
        public static byte[] CreatePaidTextReceiptData(StarIoExtEmulation emulation, LocalizeReceipts localizeReceipts, bool utf8)
        {
            return CreateTextReceiptData(emulation, localizeReceipts.PaidTextReceiptLines(), utf8);
        }

        /// <summary>
        /// Each line as raw text (UTF-8, or ASCII when utf8 is false) and a line feed, then a
        /// partial cut after a feed.
        /// </summary>
        static byte[] CreateTextReceiptData(StarIoExtEmulation emulation, List<string> lines, bool utf8)
        {
            var encoding = utf8 ? Encoding.UTF8 : Encoding.ASCII;
            var builder = CreateCommandBuilder(emulation);
            builder.BeginDocument();
            foreach (var line in lines)
            {
                builder.AppendRaw(encoding.GetBytes(line));
                builder.AppendLineFeed();
            }
            builder.AppendCutPaper(CommandBuilderCutPaperAction.PartialCutWithFeed);
            builder.EndDocument();
            return builder.GetCommands();
        }

        /// <summary>
        /// A StarIO Extension command builder for the emulation; the two enums have the same names.
        /// </summary>
        internal static Com.Mivadex.Starioextension.ICommandBuilder CreateCommandBuilder(StarIoExtEmulation emulation)
        {
            switch (emulation)
            {
                case StarIoExtEmulation.None: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.None);
                case StarIoExtEmulation.StarLine: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarLine);
                case StarIoExtEmulation.StarGraphic: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarGraphic);
                case StarIoExtEmulation.EscPos: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.EscPos);
                case StarIoExtEmulation.EscPosMobile: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.EscPosMobile);
                case StarIoExtEmulation.StarDotImpact: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarDotImpact);
                case StarIoExtEmulation.StarPRNTL: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarPRNTL);
                default: return StarIoExt.CreateCommandBuilder(StarIoExt.Emulation.StarPRNT);
            }
        }
    }
}
