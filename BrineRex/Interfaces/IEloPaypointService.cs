/*
 * Declares the calls the shared code makes on the POS device's own hardware. Receipt calls take
 * the store's name, address, city and phone as separate strings. Report calls take the start and
 * end dates of the period beside the report data.
 */
using System;
using System.Collections.Generic;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Payment;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// The built-in printer, customer display and cash drawer of the POS device.
    /// </summary>
    public interface IEloPaypointService
    {
        void OpenCashDrawer();
        void EnablePeripherals(bool enable);
        void ShowCustomerDisplay(string message1, string message2);
        void Print(PrintMessage printMessage);
        /// <summary>
        /// The paid and unpaid receipts take the same order and store fields, so only the method
        /// called tells them apart.
        /// </summary>
        void PrintPaidReceipt(SaleOrderDto saleOrder, string BusinessName, string Address, string city, string phone);
        /// <summary>
        /// Takes the card terminal's sale response together with the order it paid.
        /// </summary>
        void PrintPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto, string BusinessName, string Address, string city, string phone);
        void PrintUnpaidReceipt(SaleOrderDto saleOrder, string BusinessName, string Address, string city, string phone);
        void PrintItemSaleReport(string businessName, DateTime startDate, DateTime endDate, List<SaleItemDto> saleItems, bool printFullReport);
        void PrintSaleOrderReport(string businessName, DateTime startDate, DateTime endDate, SaleReportDto SaleReport, bool printFullReport);
        void PrintPaymentReport(string businessName, string paymentMethod, DateTime startDate, DateTime endDate, List<ReportPaymentDto> payments, bool isDuplicate);
        /// <summary>
        /// When printFullReport is left out, false is passed.
        /// </summary>
        void PrintEndOfDayReport(string businessName, DateTime startDate, DateTime endDate, EndOfDayReportDto endOfDayReport, bool printFullReport = false);
        void PrintProviderReport(string businessName, DateTime startDate, DateTime endDate, ProviderReportDto providerReport, string ProviderName, bool printFullReport, bool veryDetailed);
        void PrintBatchReport(BatchSummaryResponse response);
        void PrintBatchCloseReport(BatchCloseResponse response);
        void PrintGiftCardReceipt(GiftCardDto _giftCardDto);
        void PrintProviderSignIn(string ProviderName, DateTime CheckInTime);
        /// <summary>
        /// Unlike PrintPaymentReceipt, it takes no SaleOrderDto and prints from the card response
        /// and store fields alone.
        /// </summary>
        void PrintDirectPaymentReceipt(EMVSaleResponse response, string businessName, string businessAddress, string businessCityState, string businessPhone);
    }
}
