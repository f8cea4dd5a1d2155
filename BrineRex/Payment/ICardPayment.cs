/*
 * Declares one asynchronous contract for everything the app asks of a card terminal. It covers
 * card transactions (sale, pre- and post-authorization, return, void, tip adjust), batch close and
 * summary, and dialogs and messages on the terminal's screen. It also covers printing receipts and
 * reports through the terminal, and opening the cash drawer. Most calls take an isGSeries flag,
 * which is passed along to the implementation with each request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineRex.DtoModels;

namespace BrineRex.Payment
{
    /// <summary>
    /// The card terminal the app talks to. App.IoCContainer resolves the implementation chosen
    /// for App.TerminalType (Pax, Poslink, SPInPaymentService ...).
    /// </summary>
    public interface ICardPayment
    {
        Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion);
        Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion);
        Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isGSeries);
        Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries);
        Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries);
        Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries);
        Task<CustomUIResponse> DisplayUserInput(string title, string message, bool isGSeries);
        Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries);
        Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries);
        /// <summary>
        /// Unlike the pre- and post-authorization calls, a sale takes no isGSeries flag.
        /// </summary>
        Task<EMVSaleResponse> EMVSale(EMVSaleRequest req);
        Task<string> DoSignature(string HRefNum, decimal amount);
        Task<EMVReturnResponse> Return(EMVReturnRequest req, bool isGSeries);
        Task TerminalFunctions(bool isGSeries);
        Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest req, bool isGSeries);
        /// <summary>
        /// Two overloads: this one prints from a terminal sale request and its reply, the next one
        /// from a sale order.
        /// </summary>
        Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp);
        Task PrintCustomerReceipt(SaleOrderDto saleOrder);
        Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed);
        /// <summary>
        /// Takes both the terminal exchange and the sale order, so the receipt can carry card
        /// details alongside the order.
        /// </summary>
        Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder);
        Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate);
        Task PrintText(PrintTextRequest req);
        Task OpenCashDrawer();
        Task PrintProviderSignIn(DateTime signInTime, ProviderDto provider);
        Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport);
        Task PrintTechReceipt(SaleOrderDto saleOrder);
        Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req);
        Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder);
        Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine);
        Task ClearMessage();
        Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate);
        Task PrintGiftCardReceipt(GiftCardDto card);
    }
}
