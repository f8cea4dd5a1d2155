/*
 * Fetches pending web orders and prints their unprinted items to kitchen or label printers, then
 * texts customers who have both a name and a phone. PrintWebOrders gets the list through
 * PrinozoApi, plays a sound if any orders came back, and calls PrintKitchenOrder for each order
 * only when a kitchen printer address is set. PrintKitchenOrder expands each item to one entry per
 * target printer, sorts the entries by printer, and sends each run of same-printer items as one
 * ticket or as per-item labels. Items are marked ServicePrinted in the in-memory DTOs, so a later
 * pass over the same objects skips them.
 */
using BrineRex.DtoModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineRex.Helpers
{
    public class WebOrderService
    {
        /// <summary>
        /// An empty list comes back both when there are no orders and when the request failed or
        /// the device is offline, so neither case does anything. The sound plays whenever orders
        /// arrive, even if no kitchen printer is set and nothing prints.
        /// </summary>
        public static async Task PrintWebOrders()
        {
            PrinozoApi<List<SaleOrderDto>> prinozoApi = new PrinozoApi<List<SaleOrderDto>>();
            List<SaleOrderDto> _webOrders = await prinozoApi.GetAsync("WebOrders");
            if (_webOrders.Any())
            {
                SoundHelpers.PlayNewOrderSound();

                if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
                {
                    //Print
                    foreach (var wo in _webOrders)
                    {                        
                        await PrintKitchenOrder(App.KitchenPrinterIpAddress, wo);
                        
                        if(!string.IsNullOrEmpty(wo.CustomerFullName) && !string.IsNullOrEmpty(wo.CustomerPhone))
                        {
                            await SmsHelpers.SendSmsViaServerAsync(wo.CustomerFullName, wo.CustomerPhone, "Order#: " + wo.OrderNumber + "\n#" + wo.CustomerFullName + "#\nis now processing");
                        }
                        
                        foreach (var o in wo.SaleOrderItems)
                        {
                            o.ServicePrinted = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the DTO it was given, with every item's ServicePrinted set and each item that
        /// had no PrinterName now holding ipAdrress. Items already marked ServicePrinted are not
        /// printed again.
        /// </summary>
        public static async Task<SaleOrderDto> PrintKitchenOrder(string ipAdrress, SaleOrderDto _saleOrderDto)
        {
            //Collect all Items have PrinterName
            var listItemPrinters = new List<ItemPrinter>();
            foreach (var item in _saleOrderDto.SaleOrderItems.Where(x=>x.ServicePrinted==false))
            {
                // An item with no printer goes to the passed-in address; a PrinterName may list
                // several printers separated by '|', and each gets its own entry, so "P1 | P2"
                // prints the item on both P1 and P2.
                if (string.IsNullOrEmpty(item.PrinterName))
                {
                    item.PrinterName = ipAdrress;
                    listItemPrinters.Add(new ItemPrinter() { Item = item, Printer = item.PrinterName });
                }
                else
                {
                    item.PrinterName = item.PrinterName.Trim();
                    foreach (var p in item.PrinterName.Split(new[] { '|' }).ToList())
                    {
                        listItemPrinters.Add(new ItemPrinter() { Item = item, Printer = p.Trim() });
                    }                    
                }
            }

            //Group By Printer
            var orderedItemPrinters = listItemPrinters.OrderBy(x=>x.Printer).ToList();

            // Walks the printer-sorted entries, collecting items while the printer stays the same
            // and sending the batch when it changes; printerIpAddress starts empty, so the first
            // entry opens the first batch. Example: entries P2:a, P1:b, P1:c sort to P1:b, P1:c,
            // P2:a, which gives a P1 batch of b and c and, after the loop, a P2 batch of a.
            List<SaleOrderItemDto> itemsToPrint = new List<SaleOrderItemDto>();            
            string printerIpAddress = string.Empty;            

            foreach (var iPrinter in orderedItemPrinters)
            {
                if (iPrinter.Printer.Equals(printerIpAddress))
                {
                    itemsToPrint.Add(iPrinter.Item);
                }
                else
                {
                    if (itemsToPrint.Count > 0)
                    {
                        // A batch goes to labels when its printer is the configured label printer
                        // or when all kitchen printing is set to labels; each item then prints
                        // (int)Quantity copies, so a quantity of 2.7 prints 2 labels.
                        if(printerIpAddress == App.LabelPrinterIpAddress || App.KitchenPrintAsLabelPrinter)
                        {
                            foreach (var it in itemsToPrint)
                            {
                                await SendToLabelPrinter(printerIpAddress, _saleOrderDto, it, (int)it.Quantity);
                            }                            
                        }
                        else
                        {
                            await SendToKitchenPrinter(printerIpAddress, _saleOrderDto, itemsToPrint);                            
                        }
                    }

                    printerIpAddress = iPrinter.Printer;
                    itemsToPrint = new List<SaleOrderItemDto>();
                    itemsToPrint.Add(iPrinter.Item);
                }                    
            }

            // No later printer change arrives to flush the last batch inside the loop, so it is
            // sent here under the same rule.
            if (itemsToPrint.Count > 0)
            {
                if (printerIpAddress == App.LabelPrinterIpAddress || App.KitchenPrintAsLabelPrinter)
                {
                    foreach (var it in itemsToPrint)
                    {
                        await SendToLabelPrinter(printerIpAddress, _saleOrderDto, it, (int)it.Quantity);
                    }
                }
                else
                {
                    await SendToKitchenPrinter(printerIpAddress, _saleOrderDto, itemsToPrint);
                }                
            }

            // Set after all sends, so items count as printed even when their batch sent nothing,
            // such as a ticket whose quantities add up to zero.
            foreach(var item in _saleOrderDto.SaleOrderItems)
            {
                item.ServicePrinted = true;
            }

            return _saleOrderDto;
        }

        /// <summary>
        /// Builds the ticket as text chunks mixed with PrinozoPrintCode control codes and sends
        /// them in one PrintAsync call. The header shows the short order number, customer, phone,
        /// and 12-hour order and pickup times, plus notes and guest count when set.
        /// </summary>
        internal static async Task SendToKitchenPrinter(string printerIpAddress, SaleOrderDto _saleOrderDto, List<SaleOrderItemDto> itemsToPrint)
        {
            List<string> textLines = new List<string>();
            string textMore;

            textLines.Add(PrinozoPrintCode.resetPrinter + PrinozoPrintCode.centerAlign + App.BusinessName + "\n");
            textLines.Add(PrinozoPrintCode.setCharSize2);
            textLines.Add("*********************" + "\n");
            textLines.Add("WEB ORDER / TAKE-OUT" + "\n");
            textLines.Add("*********************" + "\n");

            textMore = "#" + _saleOrderDto.ShortOrderNumber + " " + _saleOrderDto.CustomerFullName + "\n";
            textLines.Add(PrinozoPrintCode.setCharSize4 + textMore);
            textMore = "Phone: " + _saleOrderDto.CustomerPhone + " \n";
            textLines.Add(PrinozoPrintCode.setCharSize4 + textMore);

            textLines.Add(PrinozoPrintCode.leftAlign + PrinozoPrintCode.setCharSize1);
            textMore = "Order time: " + _saleOrderDto.OrderDate.ToString("MM/dd/yyyy hh:mm tt") + "\n";
            textLines.Add(textMore);
            textMore = "Request pick up: " + _saleOrderDto.RequestDeliveryTime.ToString("MM/dd/yyyy hh:mm tt") + "\n";
            textLines.Add(textMore);

            if (!string.IsNullOrEmpty(_saleOrderDto.Notes))
            {
                textMore = "Notes: " + _saleOrderDto.Notes + "\n";
                textLines.Add(textMore);
            }

            if (_saleOrderDto.GuestCount > 0)
            {
                textMore = PrinozoPrintCode.emphasizeModeOn + _saleOrderDto.GuestCount + " GUESTS" + PrinozoPrintCode.emphasizeModeOFF + "\n";
                textLines.Add(textMore);
            }

            decimal itemCount = 0;
            textLines.Add(PrinozoPrintCode.setCharSize4);
            foreach (var item in itemsToPrint)
            {
                string priceText = string.Empty;
                if (App.PriceOnKitchen)
                {
                    priceText = "\n -- price: " + string.Format("{0:c}", item.UnitPrice);
                }

                // Whole quantities print truncated, so a decimal 2.00 shows as "2x" rather than
                // "2.00x" and has any ✓ removed from its name; a fractional 1.5 prints as "1.5x"
                // with the name unchanged.
                if (item.Quantity - Math.Truncate(item.Quantity) > 0)
                {
                    textMore = item.Quantity + "x " + item.NameNotes + priceText + "\n";
                }
                else
                {
                    textMore = Math.Truncate(item.Quantity) + "x " + item.NameNotes?.Replace("✓", "") + priceText + "\n";
                }
                textLines.Add(textMore);
                item.ServicePrinted = true;
                itemCount = itemCount + item.Quantity;
            }

            textLines.Add(PrinozoPrintCode.setCharSize1);
            textLines.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.setCharSize4 + PrinozoPrintCode.reverseModeOn);
            // The count line follows the same rule: a total of 2.5 prints "Item count:  2.5
            // items", and 3.00 prints "Item count:  3".
            if (itemCount - Math.Truncate(itemCount) > 0)
            {
                textLines.Add($"Item count:  {itemCount} items" + "\n");
            }
            else
            {
                textLines.Add($" Item count:  {Math.Truncate(itemCount)} " + "\n");
            }
            textLines.Add(PrinozoPrintCode.reverseModeOff + PrinozoPrintCode.setCharSize1);

            textLines.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.setHRI2 + PrinozoPrintCode.setBarCodeHeight(40) + PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber));
            textLines.Add(PrinozoPrintCode.doubleStrikeModeOn + "Printed: " + DateTime.Now.ToString("MM/dd/yyyy hh:mm tt") + PrinozoPrintCode.doubleStrikeModeOff);
            textLines.Add("\n\n\n\n");

            if (App.UseKitchenBeeper)
            {
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
            }
            
            textLines.Add(PrinozoPrintCode.autoCut);

            // No job is sent when the printed quantities add up to zero, so the ticket text built
            // above is dropped.
            if (itemCount > 0)
            {
                await PrinozoPrintService.PrintAsync(printerIpAddress, textLines);
            }
        }

        /// <summary>
        /// Prints one item label with the order number, the table name when set, the upper-cased
        /// customer name, the item's NameNotes and a print time. The same text list is sent
        /// itemCount times, one PrintAsync call each, so a count of 0 or less sends nothing.
        /// </summary>
        private static async Task SendToLabelPrinter(string printerIpAddress, SaleOrderDto _saleOrderDto, SaleOrderItemDto item, int itemCount)
        {
            List<string> textLines = new List<string>();

            string tablename = !string.IsNullOrEmpty(_saleOrderDto.TableName) ? _saleOrderDto.TableName + " " : string.Empty;

            textLines.Add(PrinozoPrintCode.resetPrinter);
            
            if(App.KitchenPrintAsLabelPrinter)
            {
                textLines.Add("\n\n\n");
            }
            textLines.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.setCharSize4 + "#" + _saleOrderDto.ShortOrderNumber + " " + tablename + _saleOrderDto.CustomerFullName?.ToUpper());
            textLines.Add(PrinozoPrintCode.setCharSize2 + item.NameNotes + PrinozoPrintCode.setCharSize1);
            textLines.Add($"{PrinozoPrintCode.reverseModeOn}Printed: {DateTime.Now.ToString("MM/dd/yyyy hh:mm tt")}{PrinozoPrintCode.reverseModeOff}");
            textLines.Add("\n\n\n\n");

            if (App.UseKitchenBeeper)
            {
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
                textLines.Add(PrinozoPrintCode.openCashDrawer1);
            }
            
            textLines.Add(PrinozoPrintCode.autoCut);

            for(int i=0; i < itemCount; i++)
            {
                await PrinozoPrintService.PrintAsync(printerIpAddress, textLines);
            }            
        }
    }
}
