/*
 * Copies a PaymentDto into a new ReportPaymentDto field by field, then tries to turn the payment's
 * Time text into a DateTime.
 */
using System;
using BrineRex.DtoModels;

namespace BrineRex.Helpers
{
    class DtoHelpers
    {
        public static ReportPaymentDto CreateReportPaymentDto(PaymentDto payment)
        {
            // A null payment throws here, outside the try. Any property later added to both types
            // has to be added to this initializer too, or the report copy will not carry it.
            ReportPaymentDto result = new ReportPaymentDto() { AcctNo = payment.AcctNo, AcqRefData = payment.AcqRefData, Amount = payment.Amount, ApplicationLabel = payment.ApplicationLabel, AuthCode = payment.AuthCode, CaptureStatus = payment.CaptureStatus, CardType = payment.CardType, Cashback = payment.Cashback, Change = payment.Change, EntryMethod = payment.EntryMethod, Gratuity = payment.Gratuity, InvoiceNo = payment.InvoiceNo, MerchantId = payment.MerchantId, OperatorId = payment.OperatorId, OrderId = payment.OrderId, PaymentId = payment.PaymentId, PaymentMethod = payment.PaymentMethod, PaymentType = payment.PaymentType, PrintData = payment.PrintData, ProcessData = payment.ProcessData, RecordNo = payment.RecordNo, Ref = payment.Ref, Sales = payment.Sales, ServerCmdStatus = payment.ServerCmdStatus, ServerDate = payment.ServerDate, ServerTextResponse = payment.ServerTextResponse, ServerTime = payment.ServerTime, Tender = payment.Tender, TerminalId = payment.TerminalId, TerminalIPAddress = payment.TerminalIPAddress, TerminalPort = payment.TerminalPort, TranCode = payment.TranCode, UserTrace = payment.UserTrace};
            // DateTime.Parse throws on null or unreadable text, and it reads the text with the
            // current culture. The empty catch swallows the error, so Time is left unset by this
            // method and the copy is still returned.
            try
            {
                result.Time = DateTime.Parse(payment.Time);
            }
            catch { }

            return result;
        }
    }
}
