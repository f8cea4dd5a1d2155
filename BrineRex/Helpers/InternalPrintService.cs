/*
 * Builds a paid-order receipt as a list of JSON-encoded PrintLine entries, one entry per printed
 * line, and passes the whole list to the platform print service. PrintPaidReceiptAsync lays out
 * the receipt in this order: an order-number barcode, the business header, order facts, optional
 * customer and reward points fetched from the server, item lines with savings and modifiers,
 * totals, one block per payment, and a print timestamp. Print then resolves IPrintService and
 * quietly does nothing if none is registered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using BrineRex.DtoModels;
using BrineRex.Interfaces;
 


namespace BrineRex.Helpers
{
  public class InternalPrintService
  {
    /// <summary>
    /// Resolves the service on every call and passes the serialized lines to PrintIntent unchanged.
    /// </summary>
    private static void Print(List<string> content)
    {
      var printSrv = DependencyService.Get<IPrintService>();
      if (printSrv != null) printSrv.PrintIntent(content);
      
    }





    /// <summary>
    /// A null order returns without printing anything.
    /// </summary>
    public static async Task PrintPaidReceiptAsync(SaleOrderDto _saleOrderDto)
    {
      // One serializer is shared by every line. Null properties are omitted, so a line with no
      // align or contentType set has no such key in its JSON.
      var jsonConvert = new JsonHelpers<PrintLine>();
      if (_saleOrderDto == null) return;

      {
        try
        {
          var textLines = new List<string>();

          //print order number barcode on top
          {
            // The first entry is the order number encoded as a centred barcode; a null order
            // number becomes empty content.
            textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = _saleOrderDto.OrderNumber ?? "", align = IntentPrintAlignment.center.ToString(), contentType = IntentPrintContentType.barcode.ToString()}));
          }

          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = App.BusinessName ?? "", align = IntentPrintAlignment.center.ToString()}));
          // The address, city/state and phone lines are each left out when the value is null or
          // empty.
          if (!string.IsNullOrEmpty(App.BusinessAddress)) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = App.BusinessAddress ?? "", align = IntentPrintAlignment.center.ToString()}));
          if (!string.IsNullOrEmpty(App.BusinessCityState)) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = App.BusinessCityState ?? "", align = IntentPrintAlignment.center.ToString()}));
          if (!string.IsNullOrEmpty(App.BusinessPhone)) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = App.BusinessPhone ?? "", align = IntentPrintAlignment.center.ToString()}));
            
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
          // The :d format uses the current culture's short date pattern.
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Date: {_saleOrderDto.OrderDate:d}"}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Order#: " + _saleOrderDto.OrderNumber}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Table: " + _saleOrderDto.TableName}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Server: " + _saleOrderDto.CreatedBy}));


          // The customer block appears only when CustomerId is positive; zero or a negative value
          // means no customer.
          if (_saleOrderDto.CustomerId > 0)
          {
            textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Customer: " + _saleOrderDto.CustomerFullName}));
            
            //customer reward points
            {
              var customer = new CustomerDto();
              var prinozoApi = new PrinozoApi<CustomerDto>();
              // The server call is awaited in the middle of the layout, so printing waits on the
              // network. A null reply only drops the reward-points lines, but a thrown error
              // abandons the whole receipt through the catch.
              customer = await prinozoApi.GetAsync($"customers?cid={_saleOrderDto.CustomerId}");
              if (customer != null)
              {
                // Truncate drops fractional points, so 152.8 prints as 152.
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Reward points: {Math.Truncate(customer.RewardPoints)}"}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
              }
            }
          }

          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "\n"}));

          textLines.Add(jsonConvert.JsonSerializer(new PrintLine { content = "ORDER DETAILS", align = IntentPrintAlignment.center.ToString() }));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));

          //Order details
          foreach (var orderItem in _saleOrderDto.SaleOrderItems)
          {
            // A quantity with a fractional part prints as stored: 1.5 gives "1.5x  Name|$x". A
            // whole quantity is truncated and followed by one space: 2 gives "2x Name|$x". The
            // text before and after the pipe are the two values of a columns = 2 line.
            if (orderItem.Quantity - Math.Truncate(orderItem.Quantity) > 0)
              textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"{orderItem.Quantity}x  {orderItem.NameNotes}|{orderItem.SubtotalBeforeTax:c}", columns = 2}));
            else
              textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"{Math.Truncate(orderItem.Quantity)}x {orderItem.NameNotes}|{orderItem.SubtotalBeforeTax:c}", columns = 2}));

            // A saving line follows the item only when its discount is positive.
            if (orderItem.Discount > 0) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"   ** saving {orderItem.Discount:c}"}));

            // Each modifier prints as an indented note. Its price is appended only when positive,
            // so a free modifier prints just its note and a trailing space.
            foreach (var m in orderItem.Modifiers)
            {
              var price = m.Price > 0 ? "+ " + m.Price.ToString("c") : string.Empty;
              textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "  * " + m.Note + " " + price}));
            }
          }

          // Totals use the same "label|amount" two-column form as the item lines. Subtotal, tax
          // and total always print; the saved, tip and non-cash adjustment rows appear only when
          // their value is positive.
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
          //Subtotal:             $59.50
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Subtotal:|{_saleOrderDto.SubtotalBeforeTax:c}", columns = 2}));
          //   ** You saved:      $20.59 **
          if (_saleOrderDto.Discount > 0) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"** You saved:|{_saleOrderDto.Discount:c}", columns = 2}));
          //Tax:                   $4.76

          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Tax:|{_saleOrderDto.SaleTax:c}", columns = 2}));
          //Tip:                   $5.00
          if (_saleOrderDto.Tips > 0) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Tip:|{_saleOrderDto.Tips:c}", columns = 2}));
          //Non cash adj:          $1.75
          if (_saleOrderDto.Surcharge > 0) textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Non cash adj:|{_saleOrderDto.Surcharge:c}", columns = 2}));
          //TOTAL:                $68.01
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"TOTAL:|{_saleOrderDto.GrandTotal:c}", columns = 2}));

          //PAYMENTS
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "PAYMENTS"}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));

          // Each payment gets its own block, headed by its method in upper case.
          foreach (var payment in _saleOrderDto.Payments)
          {
            textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = payment.PaymentMethod.ToUpper() ?? ""}));

            // The method is matched after upper-casing, so "cash" and "Cash" both reach the CASH
            // case. Any method other than CASH or BANKCARD takes the default block. A null
            // PaymentMethod throws at the header line above and ends in the catch.
            switch (payment.PaymentMethod.ToUpper())
            {
              // The cash block lists the paid amount, the tendered amount, the change and the
              // cashier, then a blank line.
              case "CASH":
                //Paid Amount
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Paid Amount: {payment.Amount:c}"}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Tender: {payment.Tender:c}"}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Change: {payment.Change:c}"}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Cashier: " + payment.UserTrace}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
                break;

              // The card block lists the amount, authorization code, card number as held in
              // AcctNo, entry method, server date and time, cashier and payment id.
              case "BANKCARD":
                //Paid Amount
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Paid Amount: {payment.Amount:c}"}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Authorization Code: " + payment.AuthCode}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Card Number: " + payment.AcctNo}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Entry Type: " + payment.EntryMethod}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Time: " + payment.ServerDate + " " + payment.ServerTime}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Cashier: " + payment.UserTrace}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Payment ID: {payment.PaymentId}"}));

                // This text, which includes the payment id, is sent as a QR code line instead of
                // plain text.
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Cashier: {payment.PaymentId}", contentType = IntentPrintContentType.qrcode.ToString()}));

                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));

                break;

              default:
                //Paid Amount
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"Paid Amount: {payment.Amount:c}"}));

                // For other methods the reference line is printed only when Ref is non-empty.
                if (!string.IsNullOrEmpty(payment.Ref))
                  textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Ref#: " + payment.Ref}));

                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = "Cashier: " + payment.UserTrace}));
                textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
                break;
            }
          }


          // Uses local time in the current culture's default date-time format.
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = $"printed on {DateTime.Now}", align = IntentPrintAlignment.center.ToString()}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));
          textLines.Add(jsonConvert.JsonSerializer(new PrintLine {content = " "}));


          // Nothing reaches the printer until every line has been built, so a failure part-way
          // through the layout prints nothing at all.
          Print(textLines);
        }
        catch (Exception e)
        {
          // The new exception carries only the original message and has no inner exception, so the
          // original type and stack trace are not passed on.
          throw new Exception("Printing Exception: " + e.Message);
        }
      }
    }


  }
}
