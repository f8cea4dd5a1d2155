/*
 * Drives a point-of-sale terminal's built-in peripherals (receipt printer, cash drawer and
 * customer-facing display) through the device SDK's Inventory and DeviceManager objects. The
 * constructor obtains both objects once from the Android application context, and the other
 * methods read them from there. Inventory flags such as HasPrinter, HasCfd and HasCashDrawer
 * decide whether a call reaches the hardware. Most methods wrap their work in an empty catch, so a
 * hardware or data error ends output quietly instead of reaching the caller. Each print method
 * builds one document line by line, switching alignment, font size and bold just before the lines
 * they affect, using DTOs, a terminal response or static App settings. PrintPaidReceipt is the one
 * asynchronous method: it repeats its receipt App.ReceiptCopies times and fetches gift-card
 * balances through GetGiftCardBalance while printing.
 */
using Com.Obsalin.Device;
using Com.Obsalin.Device.Enums;
using Com.Obsalin.Device.Inventory;
using Com.Obsalin.Device.Peripherals;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineRex.Droid.Helpers
{
    /// <summary>
    /// Android implementation of IEloPaypointService. It holds the two device handles that every
    /// hardware method below depends on.
    /// </summary>
    public class EloPaypointService : IEloPaypointService
    {
        /// <summary>
        /// Describes which peripherals the device has. Its Has* flags gate the printer, drawer and
        /// display calls, and the two printer getters read its enum properties directly.
        /// </summary>
        Inventory inventory;
        /// <summary>
        /// Handle to the peripherals themselves (Printer, CashDrawer, Cfd and GetPrinter). Most
        /// methods return early when it is null, before touching any device.
        /// </summary>
        DeviceManager deviceManager;
        /// <summary>
        /// Both handles come from Android.App.Application.Context, so constructing the service
        /// needs no activity. Nothing here catches exceptions, so an SDK failure surfaces from the
        /// constructor rather than from later calls.
        /// </summary>
        public EloPaypointService()
        {
            inventory = DeviceManager.GetInventory(Android.App.Application.Context);
            deviceManager = DeviceManager.GetInstance(Android.App.Application.Context);
        }
        /// <summary>
        /// Returns the printer's connection type as its enum name, or the fixed text "No printer
        /// found" when the inventory reports no printer. A caller comparing the result against enum
        /// names has to handle that sentinel text as well.
        /// </summary>
        public string GetPrinterConnectionType()
        {
            if(inventory.HasPrinter)
            {
            return inventory.PrinterConnectionType.ToString();
            }
            return "No printer found";
        }
        /// <summary>
        /// Follows the same pattern as GetPrinterConnectionType but reads the printer's device
        /// type. The two methods return the same sentinel text when there is no printer.
        /// </summary>
        public string GetPrinterDeviceType()
        {
            if (inventory.HasPrinter)
            {
                return inventory.PrinterDeviceType.ToString();
            }
            return "No printer found";
        }
        /// <summary>
        /// Opens the cash drawer only when the device manager exists and the inventory reports a
        /// drawer. Any exception from the SDK is swallowed, so the caller gets no signal when the
        /// drawer fails to open.
        /// </summary>
        public void OpenCashDrawer()
        {
            if (!(deviceManager is null))
            {
                try
                {
                    if (inventory.HasCashDrawer)
                    {
                        deviceManager.CashDrawer.Open();
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Whatever the name suggests, this toggles only the customer-facing display (Cfd); no
        /// other peripheral is touched. The flag goes straight to SetEnabled, and a device without
        /// a display, or an SDK error, is silently ignored.
        /// </summary>
        public void EnablePeripherals(bool enable)
        {
            try
            {
                if (inventory.HasCfd)
                {
                    deviceManager.Cfd.SetEnabled(enable);
                }
            }
            catch { }
        }

        public void ShowCustomerDisplay(string message1, string message2)
        {
            try
            {
                if (inventory.HasCfd)
                {
                    var customerDisplay = deviceManager.Cfd;
                    customerDisplay.Clear();
                    customerDisplay.SetLine(1, message1);
                    customerDisplay.SetLine(2, message2);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Prints a document the caller has already built, one line at a time. Unlike the other
        /// print methods, it gets the printer through GetPrinter(9600) instead of the Printer
        /// property. It also advances the paper with Feed(4) instead of printing blank lines.
        /// </summary>
        public void Print(PrintMessage printMessage)
        {
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.GetPrinter(9600);
                    if (printer != null)
                    {
                        // Each entry's content goes out as its own Print call. PrintLines must not
                        // be null; otherwise the foreach throws and the catch drops the whole job.
                        foreach (var line in printMessage.PrintLines)
                        {
                            printer.Print(line.content);
                        }
                        // Feed runs only after every line has printed, so a failure partway
                        // through leaves the paper unadvanced.
                        printer.Feed(4);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints the full customer receipt for a settled order: business header, order details,
        /// items, totals and one block per payment. Because it is async void, callers cannot await
        /// it or see its failures. Control returns to the caller at the first await and the rest
        /// runs later, with any exception absorbed by the catch at the end.
        /// </summary>
        public async void PrintPaidReceipt(SaleOrderDto saleOrder, string BusinessName, string Address, string city, string phone)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    // Prints one full receipt for each of App.ReceiptCopies; a count of zero or
                    // less prints nothing. A 5-second delay follows every copy, including the
                    // last, so two copies keep the method running for at least 10 seconds.
                    for (int i = 0; i < App.ReceiptCopies; i++)
                    {
                        // The printer check sits inside the loop, so with a null printer each pass
                        // skips printing but still waits out its delay.
                        if (printer != null)
                        {
                            // A leading blank line comes first, then the centred business header.
                            // The four header values print as passed, with no empty check, so an
                            // empty argument leaves a blank line.
                            printer.Print(" ");
                            printer.SetAlignment(Alignment.Center);
                            printer.Print(BusinessName);
                            printer.Print(Address);
                            printer.Print(city);
                            printer.Print(phone);
                            printer.Print("");

                            printer.SetAlignment(Alignment.Left);
                            printer.Print("Order: #" + saleOrder.OrderNumber);
                            printer.Print(string.Format("Date: {0}", saleOrder.OrderDate));
                            // The restaurant layout is chosen by an upper-cased substring match on
                            // App.BusinessType, so any type containing "restaurant" in any case
                            // gets the table, server and RECEIPT title lines. Other types go
                            // straight from the date to the items.
                            if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
                            {
                                if (!string.IsNullOrEmpty(saleOrder.TableName))
                                {
                                    printer.Print("Table: " + saleOrder.TableName);
                                }
                                printer.Print("By: " + saleOrder.CreatedBy);
                                printer.Print("");
                                printer.SetAlignment(Alignment.Center);
                                printer.Print("RECEIPT");
                                printer.SetAlignment(Alignment.Left);
                            }

                            foreach (var cI in saleOrder.SaleOrderItems)
                            {
                                // The per-item tip text is filled only for salon business types
                                // with a positive tip. Otherwise the third format field is empty
                                // and the item line ends with a trailing space.
                                string tipStr = "";
                                if (cI.Tip > 0 && App.BusinessType.ToUpper().Contains("SALON"))
                                {
                                    tipStr = string.Format("Tip: {0:c}", cI.Tip);
                                }
                                printer.SetAlignment(Alignment.Left);
                                // This is a fractional-part test. For 1.5, 1.5 - Truncate(1.5) =
                                // 0.5 > 0, so the line shows 1.5 with the item's Name. For 2.0 the
                                // difference is 0, so it shows 2 with NameNotes. The branches
                                // differ in which name field they print, not only in number
                                // format.
                                if (cI.Quantity - Math.Truncate(cI.Quantity) > 0)
                                {
                                    printer.Print(string.Format("{0} {1} {2}", cI.Quantity, cI.Name, tipStr));
                                }
                                else
                                {
                                    printer.Print(string.Format("{0} {1} {2}", Math.Truncate(cI.Quantity), cI.NameNotes, tipStr));
                                }
                                // The item discount line appears only for a positive discount. The
                                // item's SubtotalBeforeTax then follows, right-aligned on its own
                                // line.
                                if (cI.Discount > 0)
                                {
                                    printer.Print(string.Format("   ** saving {0:c}", cI.Discount));
                                }
                                printer.SetAlignment(Alignment.Right);
                                printer.Print(string.Format("{0:c}", cI.SubtotalBeforeTax));
                            }
                            printer.Print("");

                            // Order totals are right-aligned. Subtotal and grand total always
                            // print, while discount, tax, tips and cashback print only when above
                            // zero. Each {0:c} uses the current culture's currency format.
                            printer.SetAlignment(Alignment.Right);
                            printer.Print(string.Format("Subtotal: {0:c}", saleOrder.SubtotalBeforeTax));
                            if (saleOrder.Discount > 0)
                                printer.Print(string.Format("** You saved {0:c} **", saleOrder.Discount));
                            if (saleOrder.SaleTax > 0)
                                printer.Print(string.Format("Salestax: {0:c}", saleOrder.SaleTax));
                            if (saleOrder.Tips > 0)
                                printer.Print(string.Format("Tips: {0:c}", saleOrder.Tips));
                            if (saleOrder.Cashback > 0)
                                printer.Print(string.Format("Cashback: {0:c}", saleOrder.Cashback));
                            // The grand total prints at font size 14, and the size goes back to 8
                            // right after. Changing one of these calls without the other would
                            // enlarge or shrink the rest of the receipt.
                            printer.SetFontSize(14, 14);
                            printer.Print(string.Format("Total: {0:c}", saleOrder.GrandTotal));
                            printer.SetFontSize(8, 8);
                            printer.SetAlignment(Alignment.Left);

                            // Prints one block per payment, with the layout chosen by the
                            // upper-cased PaymentMethod. CASH, BANKCARD and GIFTCARD have their
                            // own layouts, and any other value falls to the default block.
                            foreach (PaymentDto payDto in saleOrder.Payments)
                            {
                                printer.Print((payDto.PaymentMethod.ToUpper()) ?? "");

                                switch (payDto.PaymentMethod.ToUpper())
                                {
                                    case "CASH":
                                        // The cash block prints Amount, Tender and Change exactly
                                        // as stored on the payment; nothing is recomputed here.
                                        printer.Print(string.Format("Paid Amount: {0:c}", payDto.Amount));
                                        printer.Print(string.Format("Tender: {0:c}", payDto.Tender));
                                        printer.Print(string.Format("Change: {0:c}", payDto.Change));
                                        printer.Print(string.Format("Cashier: {0:c}", payDto.UserTrace));
                                        break;
                                    case "BANKCARD":
                                        // The sign of the amount picks the label. A positive
                                        // amount prints as "Paid Amount". Zero or a negative value
                                        // such as -25.00 prints under "VOIDED/REFUNDED Amount"
                                        // with its sign kept.
                                        if (payDto.Amount > 0)
                                        {
                                            printer.Print(string.Format("Paid Amount: {0:c}", payDto.Amount));
                                        }
                                        else
                                        {
                                            printer.Print(string.Format("VOIDED/REFUNDED Amount: {0:c}", payDto.Amount));
                                        }
                                        // Each card detail prints only when present, so a partial
                                        // terminal response gives a shorter block instead of empty
                                        // labels. The time line depends only on ServerDate being
                                        // set and appends ServerTime unchecked.
                                        if (!string.IsNullOrEmpty(payDto.Ref))
                                            printer.Print("Ref#: " + payDto.Ref);
                                        if (!string.IsNullOrEmpty(payDto.AuthCode))
                                            printer.Print("Authorization Code: " + payDto.AuthCode);
                                        if (!string.IsNullOrEmpty(payDto.AcctNo))
                                            printer.Print("Card Number: " + payDto.AcctNo);
                                        if (!string.IsNullOrEmpty(payDto.CardType))
                                            printer.Print("Card Type: " + payDto.CardType);
                                        if (!string.IsNullOrEmpty(payDto.EntryMethod))
                                            printer.Print("Entry Type: " + payDto.EntryMethod);
                                        if (!string.IsNullOrEmpty(payDto.ServerDate))
                                            printer.Print("Time: " + payDto.ServerDate + " " + payDto.ServerTime);
                                        printer.Print(string.Format("Cashier: {0:c}", payDto.UserTrace));
                                        printer.Print(string.Format("Trans ID: {0:c}", payDto.RecordNo));
                                        printer.Print(string.Format("Payment ID: {0}", payDto.PaymentId));
                                        printer.Print("\n");
                                        break;
                                    case "GIFTCARD":
                                        printer.Print(string.Format("Amount: {0:c}", payDto.Amount));
                                        printer.Print("Time: " + payDto.Time);
                                        // The balance lookup runs only when a card number (Ref) is
                                        // present. It awaits a network call in the middle of the
                                        // print job, so the receipt pauses here. If the lookup
                                        // throws, the catch ends this copy at this point and the
                                        // remaining copies are skipped.
                                        if (!string.IsNullOrEmpty(payDto.Ref))
                                        {
                                            printer.Print("Gift Card#: " + payDto.Ref);
                                            var balance = await GetGiftCardBalance(payDto.Ref);
                                            printer.Print(string.Format("Gift Card balance: {0:c}", balance));
                                        }
                                        printer.Print(string.Format("Cashier: {0:c}", payDto.UserTrace));
                                        break;
                                    default:
                                        // Any payment method other than the three named above
                                        // prints only its amount, an optional reference and the
                                        // cashier.
                                        printer.Print(string.Format("Amount: {0:c}", payDto.Amount));
                                        if (!string.IsNullOrEmpty(payDto.Ref))
                                            printer.Print("Ref#: " + payDto.Ref);
                                        printer.Print(string.Format("Cashier: {0:c}", payDto.UserTrace));
                                        break;
                                }
                            }

                            // The centred thank-you line and four blank lines close each copy
                            // before the delay.
                            printer.SetAlignment(Alignment.Center);
                            printer.Print("");
                            printer.Print("Thank you for your business");
                            printer.Print("");
                            printer.Print("");
                            printer.Print("");
                            printer.Print("");
                        }
                        await Task.Delay(5000);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints a card-payment slip with a signature line from a terminal's EMVSaleResponse. The
        /// sale order is optional; when given, it adds an item list and a remaining-balance line.
        /// response, its TranResponse and its Amount must be non-null, or the catch ends the slip
        /// at the first access.
        /// </summary>
        public void PrintPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto, string BusinessName, string Address, string city, string phone)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(BusinessName);
                        printer.Print(Address);
                        printer.Print(city);
                        printer.Print(phone);
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        // The order number and date come from the transaction response, not the
                        // sale order, so they show what the terminal recorded for this payment.
                        printer.Print("Order: #" + response.TranResponse.InvoiceNo);
                        printer.Print("Date: " + response.TranResponse.Date + " " + response.TranResponse.Time);

                        // The item list prints Quantity as stored, next to NameNotes, without the
                        // whole-or-fractional formatting of the paid receipt.
                        if(saleOrderDto != null)
                        {
                            printer.Print("Details: ");
                            foreach(var item in saleOrderDto.SaleOrderItems)
                            {
                                printer.Print(string.Format("{0} {1}", item.Quantity, item.NameNotes));
                            }
                            printer.Print("\n");
                        }

                        // Each card field prints only when non-empty. The cashier line prints in
                        // every case, using OperatorID from the response.
                        if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
                            printer.Print("Trans ID: " + response.TranResponse.RecordNo);
                        if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
                            printer.Print("Authorization Code: " + response.TranResponse.AuthCode);
                        if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
                            printer.Print("Card Number: " + response.TranResponse.AcctNo);
                        if (!string.IsNullOrEmpty(response.TranResponse.CardType))
                            printer.Print("Card Type: " + response.TranResponse.CardType);
                        if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
                            printer.Print("Entry Type: " + response.TranResponse.EntryMethod);
                        printer.Print("Cashier: " + response.TranResponse.OperatorID);

                        // The Sales amount removes cashback and tip from the authorised total. For
                        // example, 50.00 authorised with 5.00 cashback and 7.00 tip prints Sales
                        // 38.00, then the two extras on their own lines, then Paid Amount 50.00.
                        decimal sales = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity;
                        printer.Print(string.Format("Sales: {0:c}", sales));
                        if (response.TranResponse.Amount.CashBack > 0)
                            printer.Print(string.Format("Cashback: {0:c}", response.TranResponse.Amount.CashBack));
                        if (response.TranResponse.Amount.Gratuity > 0)
                            printer.Print(string.Format("Tips: {0:c}", response.TranResponse.Amount.Gratuity));

                        printer.Print(string.Format("Paid Amount: {0:c}", response.TranResponse.Amount.Authorize));

                        if (saleOrderDto != null)
                        {
                            // This is the balance left after this card payment. For example, a
                            // BalanceDue of 100.00 minus 60.00 authorised leaves 40.00, which
                            // prints. A result of 0.01 or less, including an overpayment, prints
                            // nothing, so a one-cent leftover never shows as BALANCE DUE.
                            var balance = saleOrderDto.BalanceDue - response.TranResponse.Amount.Authorize;
                            if(balance > 0.01M)
                                printer.Print(string.Format("BALANCE DUE: {0:c}", balance));
                        }

                        // A null TranCode is replaced with an empty string on the response object
                        // itself, so the ToUpper call below cannot throw. Any code that reads
                        // TranCode afterwards sees the empty string.
                        if (string.IsNullOrEmpty(response.TranResponse.TranCode)) { response.TranResponse.TranCode = string.Empty; }
                        // Tip-entry lines appear only for a CREDIT transaction (any case) with no
                        // gratuity, and only when App.AskTip is set. Non-salon businesses get
                        // suggested tips of 15, 18 and 20 percent of the authorised amount, so
                        // 40.00 gives 6.00, 7.20 and 8.00. Salons get a blank line instead.
                        if (response.TranResponse.Amount.Gratuity == 0 && response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
                        {
                            printer.Print("Tips: $_______________________");
                            if (!App.BusinessType.ToLower().Contains("salon"))
                                printer.Print(string.Format("15%: {0:c}\n18%: {1:c}\n20%: {2:c}", response.TranResponse.Amount.Authorize * 0.15M, response.TranResponse.Amount.Authorize * 0.18M, response.TranResponse.Amount.Authorize * 0.20M));
                            else
                                printer.Print("\n");
                            printer.Print("Total: $______________________");
                        }
                        // The cardholder agreement text and signature line follow, with the
                        // cardholder name from the response printed beneath the line.
                        printer.Print("I agree to pay above total ");
                        printer.Print("amount according to card ");
                        printer.Print("issuer agreement.");
                        printer.Print("\n\n");
                        printer.Print("X_________________________");
                        printer.Print(" " + response.TranResponse.CardHolder);
                    }

                    // A dashed separator and five blank lines end the slip.
                    printer.SetAlignment(Alignment.Center);
                    printer.Print("- - - - - - - - - - -");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                }
            }
            catch { }
        }
        /// <summary>
        /// Looks up a gift card's current balance by sending a GET for "GiftCards/" plus the card
        /// number through PrinozoApi. A null response returns 0, which prints like an empty card.
        /// Exceptions are not caught here and reach the catch in PrintPaidReceipt.
        /// </summary>
        static async Task<decimal> GetGiftCardBalance(string giftCardNumber)
        {
            var response = await new PrinozoApi<GiftCardDto>().GetAsync("GiftCards/" + giftCardNumber);
            if (response != null)
                return response.CurrentBalance;
            return 0;
        }
        /// <summary>
        /// Prints a guest check for an unpaid order: header, order details, items and totals under
        /// an UNPAID title, with no payment section. Unlike the paid receipt, it ignores business
        /// type, prints the table whenever one is set and the cashier every time, and prints a
        /// single copy.
        /// </summary>
        public void PrintUnpaidReceipt(SaleOrderDto saleOrder, string BusinessName, string Address, string city, string phone)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(BusinessName);
                        printer.Print(Address);
                        printer.Print(city);
                        printer.Print(phone);
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print("Order: #" + saleOrder.OrderNumber);
                        printer.Print(string.Format("Date: {0}", saleOrder.OrderDate));
                        if (!string.IsNullOrEmpty(saleOrder.TableName))
                        {
                            printer.Print("Table: " + saleOrder.TableName);
                        }
                        printer.Print("Cashier: " + saleOrder.CreatedBy);
                        printer.Print("");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("UNPAID");
                        printer.SetAlignment(Alignment.Left);
                        printer.Print("");
                        foreach (var cI in saleOrder.SaleOrderItems)
                        {
                            printer.SetAlignment(Alignment.Left);
                            // Uses the same fractional test as the paid receipt, so 1.5 prints as
                            // 1.5 and 3.0 as 3. Here both branches use Name, so item notes never
                            // appear on this check.
                            if (cI.Quantity - Math.Truncate(cI.Quantity) > 0)
                            {
                                printer.Print(string.Format("{0} {1}", cI.Quantity, cI.Name));
                            }
                            else
                            {
                                printer.Print(string.Format("{0} {1}", Math.Truncate(cI.Quantity), cI.Name));
                            }
                            printer.SetAlignment(Alignment.Right);
                            printer.Print(string.Format("{0:c}", cI.SubtotalBeforeTax));
                        }
                        printer.Print("");

                        printer.SetAlignment(Alignment.Right);
                        printer.Print(string.Format("Subtotal: {0:c}", saleOrder.SubtotalBeforeTax));
                        if (saleOrder.SaleTax > 0)
                            printer.Print(string.Format("Tax: {0:c}", saleOrder.SaleTax));
                        // On this check the order's Tips are labelled "Srv Chrg". Tax and tip
                        // lines are left out when zero, while subtotal and total always print.
                        if (saleOrder.Tips > 0)
                            printer.Print(string.Format("Srv Chrg: {0:c}", saleOrder.Tips));
                        // The total is enlarged and then set back to size 8 before the footer, the
                        // same pairing as on the paid receipt.
                        printer.SetFontSize(14, 14);
                        printer.Print(string.Format("Total: {0:c}", saleOrder.GrandTotal));
                        printer.SetFontSize(8, 8);
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("");
                        printer.Print("Thank you for your business");
                        printer.Print("");
                        printer.Print("");
                        printer.Print("");
                        printer.Print("");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints the quantity and value sold per item over a date range. printFullReport controls
        /// only the per-item lines; the header and both totals print either way and are computed
        /// from the whole saleItems list.
        /// </summary>
        public void PrintItemSaleReport(string businessName, DateTime startDate, DateTime endDate, List<SaleItemDto> saleItems, bool printFullReport)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        // Both dates use the current culture's short date pattern.
                        printer.Print(string.Format("Start Date: #{0:d}", startDate));
                        printer.Print(string.Format("End Date: {0:d}", endDate));
                        printer.Print("");

                        printer.SetAlignment(Alignment.Center);
                        printer.Print("SALES BY ITEMS");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print("");
                        if (printFullReport)
                        {
                            foreach (var si in saleItems)
                            {
                                printer.SetAlignment(Alignment.Left);
                                // Names longer than 20 characters keep only their first 20, so a
                                // 26-character name loses its last 6. Shorter names print
                                // unchanged.
                                var truncName = si.Name.Length <= 20 ? si.Name : si.Name.Substring(0, 20);
                                if (si.SaleQuantity - Math.Truncate(si.SaleQuantity) > 0)
                                {
                                    printer.Print(string.Format("{0} {1}", si.SaleQuantity, truncName));
                                }
                                else
                                {
                                    printer.Print(string.Format("{0} {1}", Math.Truncate(si.SaleQuantity), truncName));
                                }
                                printer.SetAlignment(Alignment.Right);
                                printer.Print(string.Format("{0:c}", si.SaleValue));
                            }
                        }
                        printer.Print("");
                        printer.SetAlignment(Alignment.Right);
                        // Font size 14 is set here and not reset within this method, so the totals
                        // and the Printed line below use it.
                        printer.SetFontSize(14, 14);
                        // Total count sums every quantity and then drops the fraction: 2.5, 1.25
                        // and 3 sum to 6.75 and print as 6. Total Value keeps full currency
                        // precision.
                        printer.Print(string.Format("Total count: {0}", Math.Truncate(saleItems.Sum(x => x.SaleQuantity))));
                        printer.Print(string.Format("Total Value: {0:c}", saleItems.Sum(x => x.SaleValue)));
                        printer.Print(" ");

                        printer.SetAlignment(Alignment.Center);
                        // The timestamp comes from the device's local clock, in month-day-year
                        // order with a 12-hour time.
                        printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                        printer.Print("");
                        printer.Print("");
                        printer.Print("");
                        printer.Print("");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints a sales report for a date range: optionally every order with its items, then
        /// per-day summaries when there are any, then totals. Orders whose Status starts with
        /// "Cancelled" are listed with a marker but left out of the totals.
        /// </summary>
        public void PrintSaleOrderReport(string businessName, DateTime startDate, DateTime endDate, SaleReportDto SaleReport, bool printFullReport)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print("");
                        printer.SetAlignment(Alignment.Left);
                        printer.Print(string.Format("Start Date: #{0:d}", startDate));
                        printer.Print(string.Format("End Date: {0:d}", endDate));
                        printer.Print("");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("SALES REPORT");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(" ");
                        if (printFullReport)
                        {
                            // Each order block shows date and number, one ". Name" line per item,
                            // the creator and table, and the order's grand total right-aligned.
                            foreach (var item in SaleReport.SaleOrders)
                            {
                                printer.SetAlignment(Alignment.Left);
                                // Cancellation is detected by a case-sensitive prefix match on
                                // Status, so every status beginning with "Cancelled" counts.
                                // Status must be non-null for every order, or the report stops
                                // here.
                                if (item.Status.StartsWith("Cancelled"))
                                    printer.Print(string.Format("{0:d} {1} (cancelled)", item.OrderDate, item.OrderNumber));
                                else
                                    printer.Print(string.Format("{0:d} {1}", item.OrderDate, item.OrderNumber));
                                foreach (var si in item.SaleOrderItems)
                                {
                                    printer.Print(". " + si.Name);
                                }
                                printer.Print("Created by: " + item.CreatedBy + "  " + item.TableName);
                                printer.SetAlignment(Alignment.Right);
                                printer.Print(string.Format("{0:c}", item.GrandTotal));
                                printer.Print(" ");
                            }
                        }
                        // The day section prints only when DaySaleReports has entries. A null list
                        // makes Any() throw, and the catch then leaves the report unfinished.
                        if (SaleReport.DaySaleReports.Any())
                        {
                            printer.SetAlignment(Alignment.Center);
                            printer.Print("SALES BY DAY");
                            printer.SetAlignment(Alignment.Left);
                            foreach (var daySale in SaleReport.DaySaleReports)
                            {
                                // Day dates print day-first (dd/MM/yyyy), while the Printed
                                // timestamps in this class are month-first.
                                printer.Print(string.Format("{0:dd/MM/yyyy}: {1} tickets. Grandtotal: {2:c}", daySale.Date, daySale.OrderCount, daySale.Grandtotal));
                                printer.Print(string.Format("Grandtotal: {0:c}", daySale.Grandtotal));
                                printer.Print(string.Format("Sales: {0:c} Tax: {1:c}", daySale.Subtotal, daySale.SaleTax));
                                if (daySale.Tip > 0)
                                    printer.Print(string.Format("Tip: {0:c}", daySale.Tip));
                                if (daySale.Cashback > 0)
                                    printer.Print(string.Format("Cashback: {0:c}", daySale.Cashback));
                                printer.Print("\n");
                            }
                        }

                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Right);
                        printer.SetFontSize(14, 14);
                        // Totals are computed on the device from non-cancelled orders only. For
                        // example, orders of 20.00 and 35.00 plus a cancelled 15.00 give a TOTAL
                        // of 55.00. These totals print even when printFullReport hides the order
                        // list.
                        var saleOrders = SaleReport.SaleOrders.Where(x => !x.Status.StartsWith("Cancelled")).ToList();
                        printer.Print(string.Format("SALES: {0:c}", saleOrders.Sum(x => x.SubTotal)));
                        printer.Print(string.Format("TAX: {0:c}", saleOrders.Sum(x => x.SaleTax)));
                        printer.Print(string.Format("TIPS: {0:c}", saleOrders.Sum(x => x.Tips)));
                        printer.Print(string.Format("CASHBACK: {0:c}", saleOrders.Sum(x => x.Cashback)));
                        printer.Print(string.Format("TOTAL: {0:c}", saleOrders.Sum(x => x.GrandTotal)));
                        printer.Print(" ");

                        printer.SetAlignment(Alignment.Center);
                        printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints the payments for a date range under a method heading. paymentMethod is only a
        /// label (null prints an empty line) and does not filter the payments list.
        /// </summary>
        public void PrintPaymentReport(string businessName, string paymentMethod, DateTime startDate, DateTime endDate, List<ReportPaymentDto> payments, bool printFullReport)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print("");
                        printer.SetAlignment(Alignment.Left);
                        printer.Print(string.Format("Start Date: #{0:d}", startDate));
                        printer.Print(string.Format("End Date: {0:d}", endDate));
                        printer.Print("");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("PAYMENT REPORT");
                        printer.Print(paymentMethod ?? "");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(" ");
                        if (printFullReport)
                        {
                            foreach (var payment in payments)
                            {
                                printer.SetAlignment(Alignment.Left);
                                printer.Print(payment.ServerDate + " " + payment.InvoiceNo);
                                printer.SetAlignment(Alignment.Right);
                                printer.Print(string.Format("{0:c} ", payment.Amount));
                                // Card details print only for payments with an authorisation code,
                                // with AcctNo shown after four asterisks. A positive Tender adds a
                                // line with the cashier, tender and change.
                                if (!string.IsNullOrEmpty(payment.AuthCode))
                                {
                                    printer.Print("Entry: " + payment.EntryMethod + " Card: " + payment.CardType + " ");
                                    printer.Print("Auth:" + payment.AuthCode + " ****" + payment.AcctNo);
                                }
                                if (payment.Tender > 0)
                                {
                                    printer.Print(string.Format("Cashier:{0} Tender: {1:c}  Change: {2}", payment.UserTrace, payment.Tender, payment.Change));
                                }
                                // Tips and cashback get their own lines only when positive.
                                if (payment.Gratuity > 0)
                                {
                                    printer.Print(string.Format("Tips: {0:c}", payment.Gratuity));
                                }
                                if (payment.Cashback > 0)
                                {
                                    printer.Print(string.Format("Cash back: {0:c}", payment.Cashback));
                                }
                            }
                        }
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Right);
                        printer.SetFontSize(14, 14);
                        // Totals are split by sign. Amounts of 20.00, 30.00 and -10.00 give PAID
                        // 50.00, VOID/REFUND -10.00 and NET 40.00. A zero amount falls into
                        // neither split and leaves NET unchanged.
                        printer.Print(string.Format("PAID: {0:c}", payments.Where(x => x.Amount > 0).Sum(x => x.Amount)));
                        printer.Print(string.Format("VOID/REFUND: {0:c}", payments.Where(x => x.Amount < 0).Sum(x => x.Amount)));
                        printer.Print(string.Format("NET: {0:c}", payments.Sum(x => x.Amount)));
                        printer.Print(" ");

                        printer.SetAlignment(Alignment.Center);
                        printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Prints an end-of-period summary: sale totals, one block per payment method, an optional
        /// per-server section and an optional provider section. endOfDayReport.SaleReport and
        /// PaymentReport must be non-null, or the catch ends the printout at the first missing
        /// section.
        /// </summary>
        public void PrintEndOfDayReport(string businessName, DateTime startDate, DateTime endDate,
                    EndOfDayReportDto endOfDayReport, bool printFullReport)
        {

            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print("");
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(string.Format("Start Date: #{0:d}", startDate));
                        printer.Print(string.Format("End Date: {0:d}", endDate));
                        printer.Print("");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("END OF PERIOD REPORT");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(" ");
                        // Bold is turned on for section titles only and off again before the
                        // values. Removing a SetBold(false) would carry bold into every line that
                        // follows.
                        printer.SetBold(true);
                        printer.Print("SALES REPORT");
                        printer.SetBold(false);
                        printer.Print(" ");
                        // Sale totals print exactly as the report supplies them. Unlike the sales
                        // report, nothing is summed on the device here.
                        printer.Print(string.Format("TOTAL: {0:c}", endOfDayReport.SaleReport.GrandTotal));
                        printer.Print(string.Format("SALES TAX {0:c}", endOfDayReport.SaleReport.SaleTax));
                        printer.Print(string.Format("TIPS {0:c}", endOfDayReport.SaleReport.Tips));
                        printer.Print(string.Format("CASH BACK {0:c}", endOfDayReport.SaleReport.Cashback));
                        printer.Print(string.Format("DISCOUNTS: {0:c}", endOfDayReport.SaleReport.Discount));
                        printer.Print(" ");
                        printer.SetBold(true);
                        printer.Print("PAYMENT REPORT");
                        printer.SetBold(false);
                        printer.Print(" ");

                        // Each payment method gets a block with received, refunded and net amounts
                        // taken straight from the report.
                        foreach (var pmRpt in endOfDayReport.PaymentReport)
                        {
                            printer.Print("PAYMENT METHOD: " + pmRpt.PaymentMethod);
                            printer.Print(string.Format("RECEIVED: {0:c}", pmRpt.TotalSales));
                            printer.Print(string.Format("REFUNDED: {0:c} ", pmRpt.TotalReturns));
                            printer.Print(string.Format("NET: {0:c} ", pmRpt.NetAmount));
                            printer.Print(" ");
                        }

                        // The server section prints only when DeviceUserReport is present. A null
                        // user name prints as an empty line, and each cash line ends with an extra
                        // line break.
                        if (endOfDayReport.DeviceUserReport != null)
                        {
                            printer.Print("SERVER REPORT");
                            foreach (var pmRpt in endOfDayReport.DeviceUserReport)
                            {
                                printer.Print(pmRpt.DeviceUserName ?? "");
                                printer.Print(string.Format("Sales: {0:c}", pmRpt.SalesAmount));
                                printer.Print(string.Format("Tips: {0:c}", pmRpt.TipAmount));
                                printer.Print(string.Format("Cash collected: {0:c}\n", pmRpt.CashAmount));
                            }
                        }

                        // This uses the non-short-circuit & operator, so
                        // ProviderReport.SalesAmount is evaluated even when App.TechRequired is
                        // false. ProviderReport must therefore be non-null, or the exception ends
                        // the printout here. Providers with zero sales are left out of the list.
                        if (App.TechRequired & endOfDayReport.ProviderReport.SalesAmount > 0)
                        {
                            printer.SetBold(true);
                            printer.Print("PROVIDER REPORT");
                            printer.SetBold(false);
                            printer.Print(" ");
                            foreach (var provRpt in
                                endOfDayReport.ProviderReport.ProviderReports.Where(x => x.Sales > 0))
                            {
                                printer.SetBold(true);
                                printer.Print(provRpt.ProviderName ?? "");
                                printer.SetBold(false);
                                printer.Print(string.Format("Sales: {0:c}", provRpt.Sales));
                                printer.Print(string.Format("Commission: {0:c}", provRpt.Commission));
                                printer.Print(string.Format("Tips:  {0:c}", provRpt.Tips));
                                printer.Print(string.Format("Payable: {0:c}", provRpt.Payable));
                                printer.Print(" ");
                            }
                        }
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Prints one provider's report for a date range: finished work logs, then either each sold
        /// item (when printFullReport is set) or per-day sales, then totals. veryDetailed matters
        /// only with printFullReport, where it adds each item's NameNotes.
        /// </summary>
        public void PrintProviderReport(string businessName, DateTime startDate, DateTime endDate,
                    ProviderReportDto providerReport, string ProviderName, bool printFullReport, bool veryDetailed)
        {

            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(string.Format("Start Date: #{0:d}", startDate));
                        printer.Print(string.Format("End Date: {0:d}", endDate));
                        printer.Print("Provider: " + providerReport.ProviderName);
                        printer.Print("");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print("PROVIDER REPORT");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print(" ");
                        printer.Print("Logs:");
                        foreach (var si in providerReport.WorkRecords)
                        {
                            // Only logs whose EndTime is later than 1 January 1900 print. An
                            // EndTime left at DateTime's default value (year 1) fails this test,
                            // so such entries are skipped.
                            if (si.EndTime > new DateTime(1900, 1, 1))
                            {
                                printer.Print(">>" + si.StartTime.ToString("MM/dd/yyyy hh:mm tt"));
                                printer.Print("<<" + si.EndTime.ToString("MM/dd/yyyy hh:mm tt"));
                                printer.Print(string.Format("Work hours: {0} hrs", si.WorkingTimeInHours));
                            }
                        }
                        printer.Print("\n");
                        if (printFullReport)
                        {
                            printer.Print("Sale Details:");
                            foreach (var si in providerReport.OrderItems)
                            {
                                printer.SetAlignment(Alignment.Left);
                                // Each sold item uses up to three left-aligned lines (time, order
                                // number and optional notes), followed by the right-aligned
                                // service and tip amounts.
                                printer.Print(string.Format("{0:MM/dd/yyyy hh:mm tt} ", si.CreatedOn));
                                printer.Print("#" + si.OrderNumber + " ");
                                if (veryDetailed)
                                    printer.Print(si.NameNotes ?? "");
                                printer.SetAlignment(Alignment.Right);
                                printer.Print(string.Format(" Service: {0:c}  Tip: {1:c}", si.SubtotalBeforeTax, si.Tip));
                            }
                        }
                        else
                        {
                            printer.Print("Sales By Day:");
                            foreach (var si in providerReport.DaySaleReports)
                            {
                                // Tip text is appended to the day line only when positive. For
                                // example, a 120.00 day with 15.00 in tips prints both amounts on
                                // one line, while a day without tips shows only the subtotal. Tax
                                // gets its own line only when positive.
                                var txtTip = string.Empty;
                                if (si.Tip > 0)
                                    txtTip = string.Format("tips: {0:c} ", si.Tip);
                                printer.Print(string.Format("{0:MM/dd/yyyy}: {1:c} {2}", si.Date, si.Subtotal, txtTip));
                                if (si.SaleTax > 0)
                                    printer.Print(string.Format("Tax: {0:c}", si.SaleTax));
                                printer.Print(string.Format("   ** Total: {0:c} **", si.Grandtotal));
                            }
                        }
                        printer.Print(" ");
                        // Font size 14 is set for the totals and not reset within this method.
                        printer.SetFontSize(14, 14);
                        printer.Print(string.Format("SALES: {0:c}", providerReport.Sales));
                        printer.Print(string.Format("CASH COLLECTED: {0:c}", providerReport.CashCollected));
                        // DEDUCTIBLE COST appears only when StandardCost is positive; the other
                        // totals print even when zero. Work hours use N2 format, so 7.5 prints as
                        // 7.50.
                        if (providerReport.StandardCost > 0)
                            printer.Print(string.Format("DEDUCTIBLE COST: {0:c}", providerReport.StandardCost));
                        printer.Print(string.Format("COMMISSION: {0:c}", providerReport.Commission));
                        printer.Print(string.Format("TIPS: {0:c}", providerReport.Tips));
                        printer.Print(string.Format("PAYABLE: {0:c}", providerReport.Payable));
                        printer.Print(string.Format("WORKHOURS: {0:N2} hrs", providerReport.TotalWorkHours));
                        printer.Print(" ");

                        printer.SetAlignment(Alignment.Center);
                        printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                        printer.Print(" ");
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Prints a customer card with the business header, the customer's name and reward points,
        /// and a QR code built from the phone number. It runs synchronously. A null customer
        /// returns with nothing printed, and a missing phone is encoded as an empty string.
        /// </summary>
        public void PrintCustomerAsync(CustomerDto _customerDto)
        {
            if (deviceManager is null)
            {
                return;
            }
            if (_customerDto is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    printer.SetAlignment(Alignment.Center);
                    // Address, city/state and phone lines are skipped when empty, so the header
                    // shrinks to the business name if nothing else is set.
                    printer.Print(App.BusinessName ?? "");
                    if (!string.IsNullOrEmpty(App.BusinessAddress))
                        printer.Print(App.BusinessAddress ?? "");
                    if (!string.IsNullOrEmpty(App.BusinessCityState))
                        printer.Print(App.BusinessCityState ?? "");
                    if (!string.IsNullOrEmpty(App.BusinessPhone))
                        printer.Print(App.BusinessPhone ?? "");

                    printer.SetAlignment(Alignment.Left);
                    printer.Print("Customer: " + _customerDto.FullName);
                    printer.Print(string.Format("Reward points: {0}", _customerDto.RewardPoints));
                    printer.SetAlignment(Alignment.Center);
                    printer.PrintBarcode(PrinozoPrintCode.GetQRCodeString(_customerDto.Phone ?? ""), true, 300, 50);

                    printer.Print("\n\n");
                    printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                    printer.Print(" ");
                    printer.Print(" ");
                    printer.Print(" ");
                    printer.Print(" ");
                }
            }
            catch { }
        }
        /// <summary>
        /// Prints a card-batch summary from a BatchSummaryResponse, with the terminal type and IP
        /// address taken from App settings. Unlike most methods here, it has no HasPrinter check
        /// and no try/catch, so a null printer or response throws to the caller.
        /// </summary>
        public void PrintBatchReport(BatchSummaryResponse response)
        {
            if (deviceManager is null)
            {
                return;
            }
            IPrinter printer = deviceManager.Printer;
            printer.SetAlignment(Alignment.Center);
            printer.Print(App.BusinessName ?? "");
            printer.Print("BATCH SUMMARY\n");

            printer.SetAlignment(Alignment.Left);
            printer.Print("Terminal: " + App.TerminalType.ToString());
            printer.Print("Terminal IP: " + App.TerminalIpAddress);
            // The batch number, count and net total are each wrapped between
            // PrinozoPrintCode.doubleStrikeModeOn and doubleStrikeModeOff. Those strings go to the
            // printer inline, so only the value between them is set apart from its label.
            printer.Print("Batch #: " + PrinozoPrintCode.doubleStrikeModeOn + response.BatchSummary.BatchNo + PrinozoPrintCode.doubleStrikeModeOff);
            printer.Print(string.Format("Trans count: {0}{1}{2}",
                PrinozoPrintCode.doubleStrikeModeOn, response.BatchSummary.BatchItemCount, PrinozoPrintCode.doubleStrikeModeOff));
            printer.Print(string.Format("Net value: {0}{1:c}{2}",
                PrinozoPrintCode.doubleStrikeModeOn, response.BatchSummary.NetBatchTotal, PrinozoPrintCode.doubleStrikeModeOff));

            printer.Print("\n\n");
            printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
            printer.Print(" ");
            printer.Print(" ");
            printer.Print(" ");
            printer.Print(" ");
        }

        /// <summary>
        /// Uses the same layout as PrintBatchReport under a BATCH CLOSE title, reading BatchClose
        /// instead of BatchSummary. It also lacks a printer check and exception handling, so
        /// failures reach the caller.
        /// </summary>
        public void PrintBatchCloseReport(BatchCloseResponse response)
        {
            if (deviceManager is null)
            {
                return;
            }
            IPrinter printer = deviceManager.Printer;
            printer.SetAlignment(Alignment.Center);
            printer.Print(App.BusinessName ?? "");
            printer.Print("BATCH CLOSE\n");
            printer.SetAlignment(Alignment.Left);
            printer.Print("Terminal: " + App.TerminalType.ToString());
            printer.Print("Terminal IP: " + App.TerminalIpAddress);
            printer.Print("Batch #: " + PrinozoPrintCode.doubleStrikeModeOn + response.BatchClose.BatchNo + PrinozoPrintCode.doubleStrikeModeOff);
            printer.Print(string.Format("Trans count: {0}{1}{2}",
                PrinozoPrintCode.doubleStrikeModeOn, response.BatchClose.BatchItemCount, PrinozoPrintCode.doubleStrikeModeOff));
            printer.Print(string.Format("Net value: {0}{1:c}{2}",
                PrinozoPrintCode.doubleStrikeModeOn, response.BatchClose.NetBatchTotal, PrinozoPrintCode.doubleStrikeModeOff));

            printer.Print("\n\n");
            printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
            printer.Print(" ");
            printer.Print(" ");
            printer.Print(" ");
            printer.Print(" ");
        }

        /// <summary>
        /// Prints a gift-card slip: a barcode of the card number, the business header, the card
        /// number, activation time, balance and an optional promotional message. A null card
        /// returns without printing. There is no HasPrinter check, but the catch absorbs any
        /// failure.
        /// </summary>
        public void PrintGiftCardReceipt(GiftCardDto _giftCardDto)
        {
            if (deviceManager is null)
            {
                return;
            }
            if (_giftCardDto is null)
            {
                return;
            }
            try
            {
                IPrinter printer = deviceManager.Printer;
                printer.SetAlignment(Alignment.Center);
                // PrinozoPrintCode.GetBarCode128BString prepares the card number for PrintBarcode.
                // The barcode is printed before the header, so it sits at the top of the slip.
                printer.PrintBarcode(PrinozoPrintCode.GetBarCode128BString(_giftCardDto.CardNumber), true, 50, 300);
                printer.Print(App.BusinessName ?? "");
                if (!string.IsNullOrEmpty(App.BusinessAddress))
                    printer.Print(App.BusinessAddress ?? "");
                if (!string.IsNullOrEmpty(App.BusinessCityState))
                    printer.Print(App.BusinessCityState ?? "");
                if (!string.IsNullOrEmpty(App.BusinessPhone))
                    printer.Print(App.BusinessPhone ?? "");
                printer.Print("GIFT CARD\n");


                printer.SetAlignment(Alignment.Left);
                printer.Print("Card #: " + _giftCardDto.CardNumber);
                // ActivationTime prints with its default formatting, and CurrentBalance appears
                // under the label "Amount".
                printer.Print(string.Format("Fund loaded on: {0}", _giftCardDto.ActivationTime));
                printer.Print(string.Format("Amount: {0:c}", _giftCardDto.CurrentBalance));
                // The promotional message is centred and preceded by a blank line, and only when
                // App.PromoMessage is non-empty.
                if(!string.IsNullOrEmpty(App.PromoMessage))
                {
                    printer.SetAlignment(Alignment.Center);
                    printer.Print("\n" + App.PromoMessage);
                }
                printer.Print("\n\n");
                printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                printer.Print(" ");
                printer.Print(" ");
                printer.Print(" ");
                printer.Print(" ");
            }
            catch { }
        }

        /// <summary>
        /// Prints a provider check-in slip with the business header, the provider's name
        /// upper-cased in the title, and the check-in date and time. A null ProviderName makes
        /// ToUpper throw, and the catch leaves the slip cut short after the header.
        /// </summary>
        public void PrintProviderSignIn(string ProviderName, DateTime CheckInTime)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                IPrinter printer = deviceManager.Printer;
                printer.SetAlignment(Alignment.Center);
                printer.Print(App.BusinessName ?? "");
                if (!string.IsNullOrEmpty(App.BusinessAddress))
                    printer.Print(App.BusinessAddress ?? "");
                if (!string.IsNullOrEmpty(App.BusinessCityState))
                    printer.Print(App.BusinessCityState ?? "");
                if (!string.IsNullOrEmpty(App.BusinessPhone))
                    printer.Print(App.BusinessPhone ?? "");
                printer.Print(ProviderName.ToUpper() + "'S CHECK IN\n");
                // The title line shows the culture's short date. The body repeats the full
                // check-in time in a fixed MM/dd/yyyy hh:mm tt pattern.
                printer.Print(string.Format("{0:d}\n", CheckInTime));

                printer.SetAlignment(Alignment.Left);
                printer.Print("CHECK-IN TIME:");
                printer.Print(CheckInTime.ToString("MM/dd/yyyy hh:mm tt") ?? "");
                printer.Print("\n\n");
                printer.Print(string.Format("Printed: {0:MM/dd/yyyy hh:mm tt}", DateTime.Now));
                printer.Print(" ");
                printer.Print(" ");
                printer.Print(" ");
                printer.Print(" ");
            }
            catch { }
        }
        /// <summary>
        /// Prints a card-payment slip straight from a terminal response, with no sale order. It has
        /// the same fields as PrintPaymentReceipt minus the item list and balance-due line, and the
        /// authorised total is labelled "Amount".
        /// </summary>
        public void PrintDirectPaymentReceipt(EMVSaleResponse response, string businessName,
            string businessAddress, string businessCityState, string businessPhone)
        {
            if (deviceManager is null)
            {
                return;
            }
            try
            {
                if (inventory.HasPrinter)
                {
                    IPrinter printer = deviceManager.Printer;
                    if (printer != null)
                    {
                        printer.Print(" ");
                        printer.SetAlignment(Alignment.Center);
                        printer.Print(businessName);
                        printer.Print(businessAddress);
                        printer.Print(businessCityState);
                        printer.Print(businessPhone);
                        printer.Print("");

                        printer.SetAlignment(Alignment.Left);
                        printer.Print("Order: #" + response.TranResponse.InvoiceNo);
                        printer.Print("Date: " + response.TranResponse.Date + " " + response.TranResponse.Time);

                        if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
                            printer.Print("Trans ID: " + response.TranResponse.RecordNo);
                        if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
                            printer.Print("Authorization Code: " + response.TranResponse.AuthCode);
                        if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
                            printer.Print("Card Number: " + response.TranResponse.AcctNo);
                        if (!string.IsNullOrEmpty(response.TranResponse.CardType))
                            printer.Print("Card Type: " + response.TranResponse.CardType);
                        if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
                            printer.Print("Entry Type: " + response.TranResponse.EntryMethod);
                        printer.Print("Cashier: " + response.TranResponse.OperatorID);

                        // Sales leaves out cashback and tip. For example, 30.00 authorised with a
                        // 3.00 tip and no cashback prints Sales 27.00, then Tips 3.00, then Amount
                        // 30.00.
                        decimal sales = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity;
                        printer.Print(string.Format("Sales: {0:c}", sales));
                        if (response.TranResponse.Amount.CashBack > 0)
                            printer.Print(string.Format("Cashback: {0:c}", response.TranResponse.Amount.CashBack));
                        if (response.TranResponse.Amount.Gratuity > 0)
                            printer.Print(string.Format("Tips: {0:c}", response.TranResponse.Amount.Gratuity));

                        printer.Print(string.Format("Amount: {0:c}", response.TranResponse.Amount.Authorize));

                        // A null TranCode is replaced on the response object before ToUpper is
                        // called, the same as in PrintPaymentReceipt.
                        if (string.IsNullOrEmpty(response.TranResponse.TranCode)) { response.TranResponse.TranCode = string.Empty; }
                        // The tip prompt appears only for an untipped CREDIT transaction when
                        // App.AskTip is set. An authorised 25.00 suggests 3.75, 4.50 and 5.00 for
                        // non-salon businesses, while salons get a blank line instead.
                        if (response.TranResponse.Amount.Gratuity == 0 && response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
                        {
                            printer.Print("Tips: $_______________________");
                            if (!App.BusinessType.ToLower().Contains("salon"))
                                printer.Print(string.Format("15%: {0:c}\n18%: {1:c}\n20%: {2:c}",
                                    response.TranResponse.Amount.Authorize * 0.15M,
                                    response.TranResponse.Amount.Authorize * 0.18M,
                                    response.TranResponse.Amount.Authorize * 0.20M));
                            else
                                printer.Print("\n");
                            printer.Print("Total: $______________________");
                        }
                        // The agreement text, signature line and cardholder name close the slip,
                        // as on the payment receipt.
                        printer.Print("I agree to pay above total ");
                        printer.Print("amount according to card ");
                        printer.Print("issuer agreement.");
                        printer.Print("\n\n");
                        printer.Print("X_________________________");
                        printer.Print(" " + response.TranResponse.CardHolder);
                    }

                    // A dashed separator and five blank lines finish the printout.
                    printer.SetAlignment(Alignment.Center);
                    printer.Print("- - - - - - - - - - -");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                    printer.Print("");
                }
            }
            catch { }
        }
    }
}
