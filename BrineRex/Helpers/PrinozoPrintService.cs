/*
 * Builds printable text for receipts, kitchen and label tickets, reports and utility slips, and
 * sends it either to a network address on port 9100 through IPrintService or to the POSX service
 * through IPosxService. Each print method fills a list of strings in which PrinozoPrintCode
 * control codes are joined with text, usually starting with resetPrinter and ending with autoCut,
 * and hands it to PrintAsync or PosxPrint. Most Posx-prefixed methods repeat the layout of a
 * network method and differ only in where the list goes, while a few methods send plain text
 * through the payment classes' PrintText instead. The Create...Lines helpers pad and cut fields
 * into fixed columns of up to 42 characters, and the report headers are spaced to line up with
 * them. Settings are read from static App members, and the kitchen paths write PrinterName and
 * ServicePrinted back onto the order items they receive.
 */
using BrineRex.DtoModels;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
	/// <summary>
	/// Every member is static, so no instance is needed; the only state read or changed is the App
	/// settings and the objects passed in.
	/// </summary>
	public class PrinozoPrintService
	{
		internal static async Task PrintAsync(string ipAddress, List<string> content)
		{
			if (string.IsNullOrEmpty(ipAddress) || ipAddress == "0.0.0.0")
				return;

			// DependencyService resolves the platform implementation. When none is registered the
			// method does nothing and shows no toast.
			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				//try to print the package
				var status = await printSrv.PrintAsync(ipAddress, 9100, content);
				// The status is only compared with zero, so any positive value counts as success.
				if (status <= 0)
				{
					//printer unavailable, fall back to the receipt printer
					DependencyService.Get<IDeviceInfo>().LongToast($"printer at {ipAddress} is unavailable");
					// The fallback is only tried when a receipt printer address is set. Otherwise
					// the content is dropped after the toast.
					if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
					{
						await printSrv.PrintAsync(App.ReceiptPrinterIpAddress, 9100, content);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same address guard and port as PrintAsync, but ignores the returned status:
		/// there is no toast and no fallback to the receipt printer. SearchPrinters uses this path,
		/// so each address in its sweep that does not answer stays silent.
		/// </summary>
		internal static async Task UnManagePrintAsync(string ipAddress, List<string> content)
		{
			if (string.IsNullOrEmpty(ipAddress) || ipAddress == "0.0.0.0")
				return;

			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				await printSrv.PrintAsync(ipAddress, 9100, content);
			}
		}

		/// <summary>
		/// Routes content to the POSX service instead of a network address. Whatever PrintAsync
		/// returns is not awaited, so this method returns as soon as the call is made. The empty
		/// catch only swallows what is thrown during the call itself. When no IPosxService is
		/// registered, nothing happens.
		/// </summary>
		internal static void PosxPrint(List<string> content)
		{
			var posxSrv = DependencyService.Get<IPosxService>();
			if (posxSrv != null)
			{
				try
				{
					posxSrv.PrintAsync(content);
				}
				catch { }
			}
		}

		/// <summary>
		/// Turns caller-supplied lines into printer text: each line becomes alignment code + size
		/// code + text, and the list ends with autoCut. The align and size fields of the caller's
		/// line objects are overwritten with the codes. If the same data is run through here twice,
		/// the converted codes fall to the defaults, so a centered line comes out left-aligned at
		/// size 1.
		/// </summary>
		public static async Task CustomPrint(CustomPrintData customPrintData)
		{
			var content = new List<string>();
			foreach (var line in customPrintData.lines)
			{
				var printlLine = string.Empty;
				// An unknown or null alignment falls to the default. For example "middle" prints
				// left-aligned.
				switch (line.align)
				{
					case "center":
						line.align = PrinozoPrintCode.centerAlign;
						break;
					case "right":
						line.align = PrinozoPrintCode.rightAlign;
						break;
					default:
						line.align = PrinozoPrintCode.leftAlign;
						break;
				}
				// Both "2h" and "2w" map to setCharSize2, and "4square" maps to setCharSize4. Any
				// other value, null included, gives setCharSize1.
				switch (line.size)
				{
					case "2h":
						line.size = PrinozoPrintCode.setCharSize2;
						break;
					case "2w":
						line.size = PrinozoPrintCode.setCharSize2;
						break;
					case "4square":
						line.size = PrinozoPrintCode.setCharSize4;
						break;
					default:
						line.size = PrinozoPrintCode.setCharSize1;
						break;
				}
				// A line of type "cashdrawer" opens the drawer and then returns from the whole
				// method. Lines gathered before it are not printed, and lines after it are not
				// read. For example, the lines [text, text, cashdrawer] open the drawer and print
				// nothing.
				if (line.type == "cashdrawer")
				{
					//open cash drawer 
					if (App.UsePOSX)
					{
						PosxOpenCashDrawer();
					}
					else
					{
						await OpenCashDrawer(customPrintData.ip);
					}
					return;
				}
				printlLine = line.align + line.size + line.text;
				content.Add(printlLine);
			}
			// Destination with no ip: POSX when App.UsePOSX is set, otherwise the receipt printer
			// if one is configured, otherwise nothing is printed. With an ip, PrintAsync handles
			// it, including its fallback to the receipt printer on failure.
			content.Add(PrinozoPrintCode.autoCut);
			//Printing POS IP
			if (string.IsNullOrEmpty(customPrintData.ip))
			{
				if (App.UsePOSX)
				{
					PosxPrint(content);
					return;
				}
				if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
					await PrintAsync(App.ReceiptPrinterIpAddress, content);
			}
			else
				await PrintAsync(customPrintData.ip, content);
		}

		/// <summary>
		/// Sends only the text of each line through a new Exadigm instance's PrintText. The align,
		/// size, type and ip fields of customPrintData are not used, so a cashdrawer line
		/// contributes just its text.
		/// </summary>
		public static async Task NexgoPrint(CustomPrintData customPrintData)
		{
			var payment = new Exadigm();
			var req = new PrintTextRequest();
			foreach (var line in customPrintData.lines)
			{
				req.PrintData.PrintLines.Add(new PrintLine { content = line.text });
			}
			await payment.PrintText(req);
		}

		/// <summary>
		/// Sends a list holding only PrinozoPrintCode.PrintImage to ipAddress through PrintAsync,
		/// so the address guard and receipt-printer fallback apply.
		/// </summary>
		public static async Task PrintImage(string ipAddress, byte[] imageBytes)
		{
			List<string> content = new List<string>();
			content = new List<string>();
			content.Add(PrinozoPrintCode.PrintImage);
			await PrintAsync(ipAddress, content);
		}

		public static async Task SearchPrinters(string ipAddress)
		{
			var ipArray = ipAddress.Split('.').ToArray();
			if (ipArray.Length < 4)
				return;
			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				for (int i = 1; i < 255; i++)
				{
					// An exception for one address is swallowed, so the sweep goes on with the
					// next.
					try
					{
						var recAddr = String.Format("{0}.{1}.{2}.{3}", ipArray[0], ipArray[1], ipArray[2], i.ToString());
						var content = new List<string>();
						// Slip layout: reset and a centered title, the address being tried, four
						// blank lines, then a cut. Only a printer that answers at that address
						// prints it, so each slip shows the address its printer holds.
						content.Add($@"{PrinozoPrintCode.resetPrinter + PrinozoPrintCode.centerAlign}PRINOZO Printer Utility{"\n"}{"\n"}");
						content.Add($@"{PrinozoPrintCode.centerAlign}Printer's IP Address: {recAddr}{"\n"}");
						content.Add($@"{"\n"}{"\n"}{"\n"}{"\n"}");
						content.Add($@"{PrinozoPrintCode.autoCut}");
						await UnManagePrintAsync(recAddr, content);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Sends openCashDrawer1 straight to the service on port 9100, bypassing PrintAsync. There
		/// is no address guard, no toast and no fallback, and any exception is swallowed.
		/// </summary>
		public static async Task OpenCashDrawer(string ipAddress)
		{
			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				try
				{
					await printSrv.PrintAsync(ipAddress, 9100, new List<string> { PrinozoPrintCode.openCashDrawer1 });
				}
				catch { }
			}
		}

		/// <summary>
		/// POSX counterpart of OpenCashDrawer using posxOpenCashDrawer. As in PosxPrint, the call's
		/// result is not awaited, and exceptions thrown during the call are swallowed.
		/// </summary>
		public static void PosxOpenCashDrawer()
		{
			var printSrv = DependencyService.Get<IPosxService>();
			if (printSrv != null)
			{
				try
				{
					printSrv.PrintAsync(new List<string> { PrinozoPrintCode.posxOpenCashDrawer });
				}
				catch { }
			}
		}

		/// <summary>
		/// Sends the soundBuzzer code directly to port 9100 with no address guard or fallback.
		/// Failures are swallowed.
		/// </summary>
		public static async Task SoundBuzzer(string ipAddress)
		{
			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				try
				{
					await printSrv.PrintAsync(ipAddress, 9100, new List<string> { PrinozoPrintCode.soundBuzzer });
				}
				catch { }
			}
		}

		/// <summary>
		/// Same as SoundBuzzer but sends soundBuzzerDirect. The kitchen, reprint and label paths
		/// call this one after each ticket or label.
		/// </summary>
		public static async Task SoundBuzzerDirect(string ipAddress)
		{
			var printSrv = DependencyService.Get<IPrintService>();
			if (printSrv != null)
			{
				try
				{
					await printSrv.PrintAsync(ipAddress, 9100, new List<string> { PrinozoPrintCode.soundBuzzerDirect });
				}
				catch { }
			}
		}

		/// <summary>
		/// Formats one order item as a 42-column row: "qty x name" padded or cut to 34 characters,
		/// then the line total (Price times Quantity) right-aligned in 8. A Price of -1 or less
		/// drops the price column along with the tip and saving lines. The name may hold several
		/// lines separated by newlines: the first goes in the row and the rest follow, each
		/// indented by two spaces.
		/// </summary>
		public static List<string> CreateItemLines(decimal Quantity, string Name, decimal Price, decimal Tip, decimal Discount)
		{
			List<string> _lines = new List<string>();
			var arrName = Name.Split('\n').ToList();
			// The decimal remainder decides the quantity text. 1.5 prints "1.5 x", while 2.00 is
			// cast to int and prints "2 x". A negative fraction such as -1.5 has remainder -0.5,
			// so it is also cast and prints "-1 x".
			bool hasDecimalQuanity = Quantity % 1 > 0;
			var itemQty = string.Empty;
			// A Price above -1 includes zero, so free items still show a price column.
			if (Price > -1)
			{
				if (hasDecimalQuanity)
				{
					itemQty = string.Format("{0} x {1}", Quantity, arrName.FirstOrDefault());
				}
				else
				{
					itemQty = string.Format("{0} x {1}", (int)Quantity, arrName.FirstOrDefault());
				}
				// Example: "2 x Burger" is 10 characters, so lefLength is 24 and 24 spaces pad it
				// to 34. At exactly 34 characters lefLength is 0, Substring(0, 34) returns the
				// whole text, and no continuation line follows.
				int lefLength = 34 - itemQty.Length;
				var leftStr = lefLength > 0 ? itemQty + new string(' ', lefLength) : itemQty.Substring(0, 34);
				// Example in a US culture: Price 5.50 and Quantity 2 give "$11.00", which is 6
				// characters, so rightLength is 2 and the field is "  $11.00". A result longer
				// than 8 keeps only its first 8 characters, so "$1,234.56" becomes "$1,234.5".
				var strPrice = string.Format("{0:c}", Price * Quantity);
				int rightLength = 8 - strPrice.Length;
				var rightStr = rightLength > 0 ? new string(' ', rightLength) + strPrice : strPrice.Substring(0, 8);
				_lines.Add($"{PrinozoPrintCode.leftAlign}" + leftStr + rightStr);
				// When the text ran past 34 characters, the cut-off tail goes on its own line
				// after five spaces. Example: 40 characters give lefLength -6, so the row shows
				// characters 0 to 33 and the next line shows the last 6.
				if (lefLength < 0)
				{
					_lines.Add(new string(' ', 5) + itemQty.Substring(itemQty.Length + lefLength));
				}
				foreach (var nameModifierLine in arrName.Skip(1))
				{
					_lines.Add(new string(' ', 2) + nameModifierLine);
				}
				// Per-item tips appear only when App.BusinessType contains SALON in any letter
				// case.
				if (Tip > 0 && App.BusinessType.ToUpper().Contains("SALON"))
				{
					_lines.Add($"    ** tips: {Tip:c}");
				}
				if (Discount > 0)
				{
					_lines.Add($"    ** saving: {Discount:c}");
				}
			}
			else
			{
				// Without a price, the row is only the 34-column name field. Overflow and modifier
				// lines follow the same rules as in the priced branch.
				if (hasDecimalQuanity)
				{
					itemQty = string.Format("{0} x {1}", Quantity, arrName.FirstOrDefault());
				}
				else
				{
					itemQty = string.Format("{0} x {1}", (int)Quantity, arrName.FirstOrDefault());
				}
				int lefLength = 34 - itemQty.Length;
				var leftStr = lefLength > 0 ? itemQty + new string(' ', lefLength) : itemQty.Substring(0, 34);
				_lines.Add($"{PrinozoPrintCode.leftAlign}" + leftStr);
				if (lefLength < 0)
				{
					_lines.Add(new string(' ', 5) + itemQty.Substring(itemQty.Length + lefLength));
				}
				foreach (var nameModifierLine in arrName.Skip(1))
				{
					_lines.Add(new string(' ', 2) + nameModifierLine);
				}
			}

			return _lines;
		}

		/// <summary>
		/// One 42-column row for the provider sale details: name field 26, unit Price 8, Tip 8.
		/// Price is printed as given, not multiplied by Quantity. Only the first line of a
		/// multi-line name is used, and a name over 26 characters is cut with no continuation line.
		/// Example: "1 x Haircut" is 11 characters and gets 15 spaces. The caller's header "Name" +
		/// 25 spaces + "Price" + 4 + "Tips" ends its labels at columns 34 and 42, matching these
		/// fields.
		/// </summary>
		public static List<string> CreateItemReportLines(decimal Quantity, string Name, decimal Price, decimal Tip)
		{
			var arrName = Name.Split('\n').ToList();
			List<string> _lines = new List<string>();
			bool hasDecimalQuanity = Quantity % 1 > 0;
			var itemQty = string.Empty;
			if (hasDecimalQuanity)
			{
				itemQty = string.Format("{0} x {1}", Quantity, arrName.FirstOrDefault());
			}
			else
			{
				itemQty = string.Format("{0} x {1}", (int)Quantity, arrName.FirstOrDefault());
			}
			int lefLength = 26 - itemQty.Length;
			var leftStr = lefLength > 0 ? itemQty + new string(' ', lefLength) : itemQty.Substring(0, 26);
			var basePrice = string.Format("{0:c}", Price);
			int midLength = 8 - basePrice.Length;
			var midStr = midLength > 0 ? new string(' ', midLength) + basePrice : basePrice.Substring(0, 8);
			var tipPrice = string.Format("{0:c}", Tip);
			int rightLength = 8 - tipPrice.Length;
			var rightStr = rightLength > 0 ? new string(' ', rightLength) + tipPrice : tipPrice.Substring(0, 8);
			_lines.Add($"{PrinozoPrintCode.leftAlign}" + leftStr + midStr + rightStr);
			return _lines;
		}

		/// <summary>
		/// Tech report row: name in 18 columns, then sales, commission and payable right-aligned in
		/// 8 each, 42 in all. Names over 18 characters are cut. A second line with the work hours
		/// to two decimals is added only when WorkHours is positive; for example 7.5 gives "   **
		/// Work Hours: 7.50".
		/// </summary>
		public static List<string> CreateProviderLines(string Name, decimal Sales, decimal Commission, decimal Payable, double WorkHours)
		{
			List<string> _lines = new List<string>();
			int leftLength = 18 - Name.Length;
			var nameStr = leftLength > 0 ? Name + new string(' ', leftLength) : Name.Substring(0, 18);

			var strSales = string.Format("{0:c}", Sales);
			int midLength = 8 - strSales.Length;
			var salesStr = midLength > 0 ? new string(' ', midLength) + strSales : strSales.Substring(0, 8);

			var strCommission = string.Format("{0:c}", Commission);
			int rightLength = 8 - strCommission.Length;
			var commissionStr = rightLength > 0 ? new string(' ', rightLength) + strCommission : strCommission.Substring(0, 8);

			var strPayable = string.Format("{0:c}", Payable);
			int lastLength = 8 - strPayable.Length;
			var payableStr = lastLength > 0 ? new string(' ', lastLength) + strPayable : strPayable.Substring(0, 8);
			_lines.Add($"{PrinozoPrintCode.leftAlign}" + nameStr + salesStr + commissionStr + payableStr);
			if (WorkHours > 0)
				_lines.Add(string.Format("   ** Work Hours: {0:N2}", WorkHours));
			return _lines;
		}

		/// <summary>
		/// Sales-by-day row: the date padded or cut to 10, then sales, tips, tax and total in
		/// 8-character right-aligned fields. The callers' header
		/// "Date"+9+"Sales"+4+"Tips"+5+"Tax"+3+"Total" ends its labels at columns 18, 26, 34 and
		/// 42, the right edges of these fields.
		/// </summary>
		public static List<string> CreateDateReportLines(string Date, decimal Sales, decimal Tips, decimal SaleTax, decimal Total)
		{
			List<string> _lines = new List<string>();

			//10 chars
			int leftLength = 10 - Date.Length;
			var dateStr = leftLength > 0 ? Date + new string(' ', leftLength) : Date.Substring(0, 10);

			var strSales = string.Format("{0:c}", Sales);
			int midLength = 8 - strSales.Length;
			var salesStr = midLength > 0 ? new string(' ', midLength) + strSales : strSales.Substring(0, 8);

			var strTips = string.Format("{0:c}", Tips);
			int rightLength = 8 - strTips.Length;
			var tipStr = rightLength > 0 ? new string(' ', rightLength) + strTips : strTips.Substring(0, 8);

			var strTax = string.Format("{0:c}", SaleTax);
			int lastLength = 8 - strTax.Length;
			var taxStr = lastLength > 0 ? new string(' ', lastLength) + strTax : strTax.Substring(0, 8);

			var strTotal = string.Format("{0:c}", Total);
			int finalLength = 8 - strTotal.Length;
			var totalStr = finalLength > 0 ? new string(' ', finalLength) + strTotal : strTotal.Substring(0, 8);

			_lines.Add($"{PrinozoPrintCode.leftAlign}" + dateStr + salesStr + tipStr + taxStr + totalStr);
			return _lines;
		}

		/// <summary>
		/// Payment report row: method in 22 columns, received and refund in 10 each. This matches
		/// the header "Type"+20+"Received"+2+"Refunded", whose labels end at columns 32 and 42. A
		/// method name longer than 22 characters is cut.
		/// </summary>
		public static List<string> CreatePaymentReportLines(string PaymentType, decimal Received, decimal Refund)
		{
			List<string> _lines = new List<string>();
			//22 chars
			int leftLength = 22 - PaymentType.Length;
			var ptypeStr = leftLength > 0 ? PaymentType + new string(' ', leftLength) : PaymentType.Substring(0, 22);

			//10 chars
			var strReceived = string.Format("{0:c}", Received);
			int rightLength = 10 - strReceived.Length;
			var receivedStr = rightLength > 0 ? new string(' ', rightLength) + strReceived : strReceived.Substring(0, 10);

			//10 chars
			var strRefund = string.Format("{0:c}", Refund);
			int lastLength = 10 - strRefund.Length;
			var refundStr = lastLength > 0 ? new string(' ', lastLength) + strRefund : strRefund.Substring(0, 10);
			_lines.Add($"{PrinozoPrintCode.leftAlign}" + ptypeStr + receivedStr + refundStr);
			return _lines;
		}

		/// <summary>
		/// Prints a customer slip: business header, the name in double strike, reward points, and a
		/// QR code of the phone number (an empty string when Phone is null). An empty address or a
		/// null customer returns without printing. Any exception is rethrown as a new Exception
		/// carrying only the original message, prefixed with "Printing Exception:".
		/// </summary>
		public static async Task PrintCustomerAsync(string ipAddress, CustomerDto _customerDto)
		{
			if (string.IsNullOrEmpty(ipAddress))
				return;

			if (_customerDto == null)
				return;
			try
			{
				var strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);

				// leftAlign goes on a line of its own. It carries no text and only switches
				// alignment for the lines after it.
				strList.Add(PrinozoPrintCode.leftAlign);

				strList.Add($@"Customer: " + PrinozoPrintCode.doubleStrikeModeOn + _customerDto.FullName + PrinozoPrintCode.doubleStrikeModeOff);
				strList.Add($@"Reward points: {_customerDto.RewardPoints}");
				// Switches to right alignment and adds a blank line before the QR code line.
				strList.Add($@"{PrinozoPrintCode.rightAlign}" + "\n");


				strList.Add(PrinozoPrintCode.GetQRCodeString(_customerDto.Phone ?? ""));
				strList.Add("\n\n");
				strList.Add($@"{PrinozoPrintCode.lineFeed}");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a batch summary from response.BatchSummary: the title at size 2, terminal type
		/// and IP from App, then batch number, item count and net total in double strike, and a
		/// print time. There is no try/catch, so exceptions from the response or the print service
		/// reach the caller unchanged.
		/// </summary>
		internal static async Task PrintBatchReport(string ipAddress, Payment.BatchSummaryResponse response)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize2}BATCH SUMMARY" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize1}");
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Terminal: " + $"{App.TerminalType.ToString()}");
			strList.Add($@"Terminal IP: {App.TerminalIpAddress}");
			strList.Add($@"Batch #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + response.BatchSummary.BatchNo + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Trans count: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchSummary.BatchItemCount}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Net value: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchSummary.NetBatchTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add("\n\n");
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			await PrintAsync(ipAddress, strList);
		}

		/// <summary>
		/// Same layout as PrintBatchReport, with the title BATCH CLOSE and values taken from
		/// response.BatchClose.
		/// </summary>
		internal static async Task PrintBatchCloseReport(string ipAddress, Payment.BatchCloseResponse response)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize2}BATCH CLOSE" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize1}");
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Terminal: " + $"{App.TerminalType.ToString()}");
			strList.Add($@"Terminal IP: {App.TerminalIpAddress}");
			strList.Add($@"Batch #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + response.BatchClose.BatchNo + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Trans count: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchClose.BatchItemCount}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Net value: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchClose.NetBatchTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add("\n\n");
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			await PrintAsync(ipAddress, strList);
		}

		/// <summary>
		/// POSX copy of PrintBatchReport. The lines are identical and go through PosxPrint instead
		/// of to an address.
		/// </summary>
		internal static void POSXPrintBatchReport(Payment.BatchSummaryResponse response)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize2}BATCH SUMMARY" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize1}");
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Terminal: " + $"{App.TerminalType.ToString()}");
			strList.Add($@"Terminal IP: {App.TerminalIpAddress}");
			strList.Add($@"Batch #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + response.BatchSummary.BatchNo + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Trans count: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchSummary.BatchItemCount}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Net value: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchSummary.NetBatchTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add("\n\n");
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			PosxPrint(strList);
		}

		/// <summary>
		/// POSX copy of PrintBatchCloseReport, with identical lines sent through PosxPrint.
		/// </summary>
		internal static void POSXPrintBatchCloseReport(Payment.BatchCloseResponse response)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize2}BATCH CLOSE" + "\n");
			strList.Add($@"{PrinozoPrintCode.setCharSize1}");
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Terminal: " + $"{App.TerminalType.ToString()}");
			strList.Add($@"Terminal IP: {App.TerminalIpAddress}");
			strList.Add($@"Batch #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + response.BatchClose.BatchNo + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Trans count: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchClose.BatchItemCount}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add($@"Net value: {PrinozoPrintCode.doubleStrikeModeOn}{response.BatchClose.NetBatchTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
			strList.Add("\n\n");
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			PosxPrint(strList);
		}

		/// <summary>
		/// Sends an order's new items to their kitchen or label printers and marks them printed.
		/// Items already ServicePrinted or held by OnHoldToKitchen are skipped. Each item is paired
		/// with each of its printers, the pairs are sorted by printer, and each run of the same
		/// printer is printed together, giving one ticket per printer. The order passed in is
		/// changed in place and returned.
		/// </summary>
		public static async Task<SaleOrderDto> PrintKitchenOrder(string ipAdrress, SaleOrderDto _saleOrderDto, bool smallFont)
		{
			List<ItemPrinter> itemPrinters = new List<ItemPrinter>();
			// ToList fixes the selection before the loop, so ServicePrinted changes made while
			// printing do not alter which items are handled.
			foreach (var saleItem in _saleOrderDto.SaleOrderItems.Where(x => !x.ServicePrinted && !x.SOItemCustomField_1.OnHoldToKitchen).ToList())
			{
				// An item with no printer is sent to ipAdrress, and that address is written into
				// the item's PrinterName.
				if (string.IsNullOrEmpty(saleItem.PrinterName))
				{
					saleItem.PrinterName = ipAdrress;
					itemPrinters.Add(new ItemPrinter { Item = saleItem, Printer = saleItem.PrinterName });
				}
				else
				{
					saleItem.PrinterName = saleItem.PrinterName.Trim();
					var itemKitchenArray = saleItem.PrinterName.Split('|').ToList();
					foreach (var itemKitchen in itemKitchenArray)
					{
						itemPrinters.Add(new ItemPrinter { Item = saleItem, Printer = itemKitchen.Trim() });
					}
				}
			}
			// Sorting puts equal printer names next to each other. The loop below depends on this,
			// because it only compares each pair with the previous one.
			var arrayPrinters = itemPrinters.OrderBy(x => x.Printer).ToList();
			List<SaleOrderItemDto> itemsPerPrinter = new List<SaleOrderItemDto>();
			// Starts empty, so the first pair normally differs and opens the first group. The
			// exception is a pair whose printer name is itself empty, as from "a||b". That group
			// keeps the address "", and its ticket is dropped by PrintAsync's empty-address check.
			var printerIpAddress = string.Empty;
			foreach (var itemPrinter in arrayPrinters)
			{
				if (itemPrinter.Printer.Equals(printerIpAddress))
				{
					itemsPerPrinter.Add(itemPrinter.Item);
				}
				else
				{
					// Flushes the finished group before starting the next. Label mode applies when
					// the group's printer is App.LabelPrinterIpAddress, or when
					// App.KitchenPrintAsLabelPrinter sends all kitchen printing as labels.
					if (itemsPerPrinter.Count > 0)
					{
						if (printerIpAddress == App.LabelPrinterIpAddress || App.KitchenPrintAsLabelPrinter)
						{
							foreach (var item in itemsPerPrinter)
							{
								// Makes one label call per item, with the quantity as the copy
								// count. The int cast drops fractions, so 2.5 prints 2 labels and
								// 0.5 prints none. Task.Delay(1000).Wait() then blocks the calling
								// thread for one second before the next item.
								await SendToLabelPrinterAsync(printerIpAddress, _saleOrderDto, item, (int)item.Quantity);
								await SoundBuzzerDirect(printerIpAddress);
								Task.Delay(1000).Wait();
							}
						}
						else
						{
							// Ticket mode puts the whole group on one ticket, followed by a single
							// buzzer signal.
							await SendToKitchenPrinter(printerIpAddress, _saleOrderDto, itemsPerPrinter, smallFont);
							await SoundBuzzerDirect(printerIpAddress);
						}
					}
					// Starts the next group with this pair. A new list is made, so the list just
					// printed is not reused.
					printerIpAddress = itemPrinter.Printer;
					itemsPerPrinter = new List<SaleOrderItemDto>();
					itemsPerPrinter.Add(itemPrinter.Item);
				}
			}
			//Final batch of Items
			if (itemsPerPrinter.Count > 0)
			{
				// The loop only flushes when the printer changes, so the last group is still
				// pending here. It is printed with the same label or ticket rules.
				if (printerIpAddress == App.LabelPrinterIpAddress || App.KitchenPrintAsLabelPrinter)
				{
					foreach (var item in itemsPerPrinter)
					{
						await SendToLabelPrinterAsync(printerIpAddress, _saleOrderDto, item, (int)item.Quantity);
						await SoundBuzzerDirect(printerIpAddress);
						Task.Delay(1000).Wait();
					}
				}
				else
				{
					await SendToKitchenPrinter(printerIpAddress, _saleOrderDto, itemsPerPrinter, smallFont);
					await SoundBuzzerDirect(printerIpAddress);
				}
			}
			//Set the order to Printed
			foreach (var item in _saleOrderDto.SaleOrderItems)
			{
				// Every item not on hold is marked printed. This includes items that were already
				// printed and items in groups that produced no ticket, such as a group with zero
				// total quantity.
				if (!item.SOItemCustomField_1.OnHoldToKitchen)
				{
					item.ServicePrinted = true;
				}
			}
			return _saleOrderDto;
		}

		/// <summary>
		/// Prints every item of the order as one ticket at ipAdrress, whatever its ServicePrinted
		/// or hold status, then sounds the buzzer there. With isBlueTooth the ticket is also sent
		/// to the POSX service. An order with no items prints nothing. SendToKitchenPrinter sets
		/// ServicePrinted on each item as a side effect.
		/// </summary>
		public static async Task RePrintKitchenCopy(string ipAdrress, SaleOrderDto _saleOrderDto, bool smallFont, bool isBlueTooth = false)
		{
			List<ItemPrinter> itemPrinters = new List<ItemPrinter>();
			foreach (var saleItem in _saleOrderDto.SaleOrderItems)
			{
				itemPrinters.Add(new ItemPrinter { Item = saleItem, Printer = ipAdrress });
			}
			List<SaleOrderItemDto> itemsPerPrinter = new List<SaleOrderItemDto>();
			foreach (var itemPrinter in itemPrinters)
			{
				itemsPerPrinter.Add(itemPrinter.Item);
			}
			if (itemsPerPrinter.Count > 0)
			{
				await SendToKitchenPrinter(ipAdrress, _saleOrderDto, itemsPerPrinter, smallFont, isBlueTooth);
				await SoundBuzzerDirect(ipAdrress);
			}
		}

		/// <summary>
		/// Card receipt built only from the payment response, without order items. It prints the
		/// invoice barcode, business header, command status in large print, then whichever card
		/// fields are present. The same list is sent twice, so two identical copies print.
		/// Exceptions are rewrapped with a "Printing Exception:" prefix.
		/// </summary>
		internal static async Task PrintDirectPaymentReceipt(string ipAdrress, EMVSaleResponse response, bool signed)
		{
			try
			{
				List<string> textLines = new List<string>();
				textLines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				// setHRI2 and setBarCodeHeight(50) set up the barcode before the barcode string
				// for InvoiceNo.
				textLines.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(response.TranResponse.InvoiceNo)}");
				textLines.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					textLines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					textLines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					textLines.Add(App.BusinessPhone);
				textLines.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}{PrinozoPrintCode.setCharSize2}" + response.CmdResponse.CmdStatus + $@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.doubleStrikeModeOff}");
				textLines.Add($@"{PrinozoPrintCode.leftAlign}");
				textLines.Add("Time: " + response.TranResponse.Date + " " + response.TranResponse.Time);
				textLines.Add("Operator: " + response.TranResponse.OperatorID + "\n");
				if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
					textLines.Add("Transaction #: " + $@"{PrinozoPrintCode.setCharSize2}" + response.TranResponse.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
				if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
					textLines.Add("Authorization Code: " + response.TranResponse.AuthCode);
				if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
					textLines.Add("Card Number: " + response.TranResponse.AcctNo);
				if (!string.IsNullOrEmpty(response.TranResponse.CardType))
					textLines.Add("Card type: " + response.TranResponse.CardType);
				if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
					textLines.Add("Entry Type: " + response.TranResponse.EntryMethod);
				if (!string.IsNullOrEmpty(response.TranResponse.ApplicationLabel))
					textLines.Add("Terminal S/N: " + response.TranResponse.ApplicationLabel);

				// Sales excludes cash back and tip but not any surcharge. Example: Authorize
				// 65.00, CashBack 10.00 and Gratuity 5.00 give Sales $50.00, while Paid Amount
				// shows $65.00.
				decimal donationdAmt = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity;
				textLines.Add($"Sales: {donationdAmt:c}");
				if (response.TranResponse.Amount.CashBack > 0)
					textLines.Add($"Cashback: {response.TranResponse.Amount.CashBack:c}");
				if (response.TranResponse.Amount.Gratuity > 0)
					textLines.Add($"Tips: {response.TranResponse.Amount.Gratuity:c}");
				textLines.Add($"Paid Amount: {PrinozoPrintCode.setCharSize2}{response.TranResponse.Amount.Authorize:c}{PrinozoPrintCode.setCharSize1}" + "\n");
				// Blank tip and total lines appear only for an untipped CREDIT transaction when
				// App.AskTip is on. Before ToUpper, a null TranCode is replaced with an empty
				// string on the response object itself, so the object passed in is changed.
				if (response.TranResponse.Amount.Gratuity == 0)
				{
					if (string.IsNullOrEmpty(response.TranResponse.TranCode))
						response.TranResponse.TranCode = string.Empty;
					if (response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
					{
						textLines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Tips: " + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
						// Suggested tips are percentages of the authorized amount. Example: Tip1
						// of 0.15 on $40.00 prints "15%:$6.00" in a US culture.
						if (App.ShowTipRecommendation)
							textLines.Add($"{App.Tip1:P0}:{response.TranResponse.Amount.Authorize * App.Tip1:c}; {App.Tip2:P0}:{response.TranResponse.Amount.Authorize * App.Tip2:c}; {App.Tip3:P0}:{response.TranResponse.Amount.Authorize * App.Tip3:c}" + "\n");
						else
							textLines.Add("\n");
						textLines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Total:" + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
					}
				}
				textLines.Add($@"{PrinozoPrintCode.centerAlign}");
				textLines.Add($@"I agree to pay above total amount ");
				textLines.Add($@"according to card issuer agreement.");
				textLines.Add("\n\n");
				// signed chooses between a captured-signature note and a blank signature line. The
				// card holder's name prints under either one.
				if (signed)
				{
					textLines.Add(" DIGITAL SIGNATURE CAPTURED ");
				}
				else
				{
					textLines.Add($@"X_________________________");
				}
				textLines.Add(" " + response.TranResponse.CardHolder);
				textLines.Add(" ");
				textLines.Add($@"Printed {DateTime.Now}");
				textLines.Add("\n\n\n\n");
				textLines.Add($@"{PrinozoPrintCode.autoCut}");
				// Two identical copies are printed, and each call has its own address check and
				// fallback.
				await PrintAsync(ipAdrress, textLines);
				await PrintAsync(ipAdrress, textLines);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintDirectPaymentReceipt with the same lines. It also calls PosxPrint
		/// twice for two copies and rewraps exceptions the same way.
		/// </summary>
		internal static void PosxPrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
		{
			try
			{
				List<string> textLines = new List<string>();
				textLines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				textLines.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(response.TranResponse.InvoiceNo)}");
				textLines.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					textLines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					textLines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					textLines.Add(App.BusinessPhone);
				textLines.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}{PrinozoPrintCode.setCharSize2}" + response.CmdResponse.CmdStatus + $@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.doubleStrikeModeOff}");
				textLines.Add($@"{PrinozoPrintCode.leftAlign}");
				textLines.Add("Time: " + response.TranResponse.Date + " " + response.TranResponse.Time);
				textLines.Add("Operator: " + response.TranResponse.OperatorID + "\n");
				if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
					textLines.Add("Transaction #: " + $@"{PrinozoPrintCode.setCharSize2}" + response.TranResponse.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
				if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
					textLines.Add("Authorization Code: " + response.TranResponse.AuthCode);
				if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
					textLines.Add("Card Number: " + response.TranResponse.AcctNo);
				if (!string.IsNullOrEmpty(response.TranResponse.CardType))
					textLines.Add("Card type: " + response.TranResponse.CardType);
				if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
					textLines.Add("Entry Type: " + response.TranResponse.EntryMethod);
				if (!string.IsNullOrEmpty(response.TranResponse.ApplicationLabel))
					textLines.Add("Terminal S/N: " + response.TranResponse.ApplicationLabel);

				decimal donationdAmt = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity;
				textLines.Add($"Sales: {donationdAmt:c}");
				if (response.TranResponse.Amount.CashBack > 0)
					textLines.Add($"Cashback: {response.TranResponse.Amount.CashBack:c}");
				if (response.TranResponse.Amount.Gratuity > 0)
					textLines.Add($"Tips: {response.TranResponse.Amount.Gratuity:c}");
				textLines.Add($"Paid Amount: {PrinozoPrintCode.setCharSize2}{response.TranResponse.Amount.Authorize:c}{PrinozoPrintCode.setCharSize1}" + "\n");
				if (response.TranResponse.Amount.Gratuity == 0)
				{
					if (string.IsNullOrEmpty(response.TranResponse.TranCode))
						response.TranResponse.TranCode = string.Empty;
					if (response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
					{
						textLines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Tips: " + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
						if (App.ShowTipRecommendation)
							textLines.Add($"{App.Tip1:P0}:{response.TranResponse.Amount.Authorize * App.Tip1:c}; {App.Tip2:P0}:{response.TranResponse.Amount.Authorize * App.Tip2:c}; {App.Tip3:P0}:{response.TranResponse.Amount.Authorize * App.Tip3:c}" + "\n");
						else
							textLines.Add("\n");
						textLines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Total:" + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
					}
				}
				textLines.Add($@"{PrinozoPrintCode.centerAlign}");
				textLines.Add($@"I agree to pay above total amount ");
				textLines.Add($@"according to card issuer agreement.");
				textLines.Add("\n\n");
				if (signed)
				{
					textLines.Add(" DIGITAL SIGNATURE CAPTURED ");
				}
				else
				{
					textLines.Add($@"X_________________________");
				}
				textLines.Add(" " + response.TranResponse.CardHolder);
				textLines.Add(" ");
				textLines.Add($@"Printed {DateTime.Now}");
				textLines.Add("\n\n\n\n");
				textLines.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(textLines);
				PosxPrint(textLines);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Builds one kitchen ticket for itemsToPrint: business name, table and short order number
		/// in the largest size, notes, customer, times, guest count and creator, then the item
		/// rows, an item count, the order barcode and the print time. Each item is marked
		/// ServicePrinted as its rows are added. The ticket goes to printerIpAddress only when the
		/// total quantity is above zero, and with isBlueTooth it also goes to POSX.
		/// </summary>
		private static async Task SendToKitchenPrinter(string printerIpAddress, SaleOrderDto _saleOrderDto, List<SaleOrderItemDto> itemsToPrint, bool smallFont, bool isBlueTooth = false)
		{
			List<string> textLines = new List<string>();
			textLines.Add($@"{PrinozoPrintCode.resetPrinter}");
			textLines.Add($@"{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			// The short order number falls back to LocalId when ShortOrderNumber is null or empty.
			// The other tickets and receipts use the same fallback.
			var shortOrderNumber = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
			textLines.Add($@"{PrinozoPrintCode.setCharSize4}{_saleOrderDto.TableName} #{shortOrderNumber}");
			if (!string.IsNullOrEmpty(_saleOrderDto.Notes))
			{
				textLines.Add($@"{PrinozoPrintCode.setCharSize2}{_saleOrderDto.Notes}");
			}
			// The customer line uses IsNullOrWhiteSpace, so a name made only of spaces is skipped.
			// The phone is shown in parentheses even when it is empty.
			if (!string.IsNullOrWhiteSpace(_saleOrderDto.CustomerFullName))
			{
				textLines.Add($@"{PrinozoPrintCode.setCharSize1}{_saleOrderDto.CustomerFullName} ({_saleOrderDto.CustomerPhone})");
			}
			textLines.Add($@"{PrinozoPrintCode.setCharSize1}");
			textLines.Add($@"Order time: {_saleOrderDto.OrderDate:MM/dd/yyyy hh:mm tt}");
			// Pickup time prints only for mobile orders whose requested time is later than the
			// order time. An unset or earlier time prints nothing.
			if (_saleOrderDto.IsMobile)
			{
				if (_saleOrderDto.RequestDeliveryTime > _saleOrderDto.OrderDate)
					textLines.Add($@"Pickup time: {_saleOrderDto.RequestDeliveryTime:hh:mm tt}" + "\n");
			}
			if (_saleOrderDto.GuestCount > 0)
			{
				textLines.Add($@"{PrinozoPrintCode.emphasizeModeOn}{_saleOrderDto.GuestCount} GUESTS" + PrinozoPrintCode.emphasizeModeOFF + "\n");
			}
			textLines.Add("By: " + _saleOrderDto.CreatedBy);
			textLines.Add($@"{PrinozoPrintCode.leftAlign}");
			decimal totalCount = 0;
			// smallFont chooses the kitchen font size for the item rows, and emphasis is turned
			// off along with it.
			if (smallFont)
			{
				textLines.Add(PrinozoPrintCode.setKitchenSmallSize + PrinozoPrintCode.emphasizeModeOFF);
			}
			else
			{
				textLines.Add(PrinozoPrintCode.setKitchenRegularSize + PrinozoPrintCode.emphasizeModeOFF);
			}
			foreach (var itemToPrint in itemsToPrint)
			{
				var itemLines = new List<string>();
				// With App.PriceOnKitchen off, -1 is passed as the price, so CreateItemLines
				// leaves out the price column and the tip and saving lines. Any "✓" characters are
				// removed from the name before formatting.
				if (App.PriceOnKitchen)
					itemLines = CreateItemLines(itemToPrint.Quantity, itemToPrint.NameNotes.Replace("✓", ""), itemToPrint.UnitPrice, itemToPrint.Tip, itemToPrint.Discount);
				else
					itemLines = CreateItemLines(itemToPrint.Quantity, itemToPrint.NameNotes.Replace("✓", ""), -1, itemToPrint.Tip, itemToPrint.Discount);
				foreach (var line in itemLines)
				{
					textLines.Add(line);
				}
				itemToPrint.ServicePrinted = true;
				totalCount += itemToPrint.Quantity;
			}
			textLines.Add($@"{PrinozoPrintCode.emphasizeModeOFF}{PrinozoPrintCode.setCharSize1}");
			textLines.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setCharSize4}{PrinozoPrintCode.reverseModeOn}");
			// Fractional totals print in full, while whole ones go through Math.Truncate so that a
			// decimal like 3.00 prints as 3. Example: quantities 1 and 1.5 give 2.5, and
			// quantities 2.00 and 1.00 give 3.
			if (totalCount - Math.Truncate(totalCount) > 0)
				textLines.Add($" Item count:  {totalCount} \n");
			else
				textLines.Add($" Item count:  {Math.Truncate(totalCount)} \n");

			textLines.Add($@"{PrinozoPrintCode.reverseModeOff}{PrinozoPrintCode.setCharSize1}");
			textLines.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(40)}{PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber)}");
			textLines.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}{PrinozoPrintCode.doubleStrikeModeOff}");
			textLines.Add("\n\n");

			//Open Cash Drawer Beeper
			if (App.UseKitchenBeeper)
			{
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
			}
			textLines.Add($@"{PrinozoPrintCode.autoCut}");
			// A total of zero or less prints nothing, for example a group whose items all have
			// quantity 0. Those items are still marked printed by the loop above.
			if (totalCount > 0)
			{
				await PrintAsync(printerIpAddress, textLines);
				if (isBlueTooth)
					PosxPrint(textLines);
			}
		}

		/// <summary>
		/// Prints one tech copy per provider for the whole order at ipAdrress. When GratuityPaid is
		/// positive, the order is fetched again from SaleOrders/{Id} and used if the call returns
		/// one. Items are sorted by ProviderId, and each run with the same id goes to
		/// SendToTechPrinterAsync, with a blocking one-second wait after each. The returned order
		/// is the fetched one when it was replaced.
		/// </summary>
		public static async Task<SaleOrderDto> PrintTechOrder(string ipAdrress, SaleOrderDto _saleOrderDto, bool smallFont)
		{
			//get the new sale order in case gratuity paid
			if (_saleOrderDto.GratuityPaid > 0)
			{
				var soCaller = new PrinozoApi<SaleOrderDto>();
				var newSaleOrder = await soCaller.GetAsync($"SaleOrders/{_saleOrderDto.Id}");
				if (newSaleOrder != null)
					_saleOrderDto = newSaleOrder;
			}
			//Print tech copy
			var itemsOrdered = _saleOrderDto.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();
			List<SaleOrderItemDto> itemsToPrinter = new List<SaleOrderItemDto>();
			// Starts at 0, so items with ProviderId 0 sort first and join the initial empty list.
			// They form the first copy like any other provider's items.
			long currentProviderId = 0;
			foreach (var item in itemsOrdered)
			{
				if (item.ProviderId == currentProviderId)
				{
					itemsToPrinter.Add(item);
					continue;
				}
				else
				{
					if (itemsToPrinter.Count > 0)
					{
						// smallFont is passed as true for every tech copy.
						await SendToTechPrinterAsync(ipAdrress, _saleOrderDto, itemsToPrinter, true, false);
						Task.Delay(1000).Wait();
					}
				}
				// The list is cleared and reused. This only happens after the awaited send has
				// finished with it.
				itemsToPrinter.Clear();
				currentProviderId = item.ProviderId;
				itemsToPrinter.Add(item);
			}
			//Final Batch
			if (itemsToPrinter.Count > 0)
			{
				await SendToTechPrinterAsync(ipAdrress, _saleOrderDto, itemsToPrinter, true, false);
				Task.Delay(1000).Wait();
			}
			return _saleOrderDto;
		}

		/// <summary>
		/// Tech copy layout: business name, table and short order number, then item rows that
		/// always include the price column, and the print time. Unlike the kitchen ticket, it sets
		/// no ServicePrinted flag and adds no barcode, item count or beeper. It prints only when
		/// the total quantity is above zero.
		/// </summary>
		private static async Task SendToTechPrinterAsync(string printerIpAddress, SaleOrderDto _saleOrderDto, List<SaleOrderItemDto> itemsToPrint, bool smallFont, bool isBlueTooth = false)
		{
			List<string> textLines = new List<string>();
			textLines.Add($@"{PrinozoPrintCode.resetPrinter}");
			textLines.Add($@"{PrinozoPrintCode.centerAlign}{App.BusinessName}" + "\n");
			var shortOrderNumber = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
			textLines.Add($@"{PrinozoPrintCode.setCharSize4}{_saleOrderDto.TableName} #{shortOrderNumber}");
			textLines.Add($@"{PrinozoPrintCode.leftAlign}");
			decimal totalCount = 0;
			if (smallFont)
			{
				textLines.Add(PrinozoPrintCode.setKitchenSmallSize + PrinozoPrintCode.emphasizeModeOFF);
			}
			else
			{
				textLines.Add(PrinozoPrintCode.setKitchenRegularSize + PrinozoPrintCode.emphasizeModeOFF);
			}
			foreach (var itemToPrint in itemsToPrint)
			{
				var itemLines = new List<string>();
				itemLines = CreateItemLines(itemToPrint.Quantity, itemToPrint.NameNotes.Replace("✓", ""), itemToPrint.UnitPrice, itemToPrint.Tip, itemToPrint.Discount);
				foreach (var line in itemLines)
				{
					textLines.Add(line);
				}
				totalCount += itemToPrint.Quantity;
			}
			textLines.Add($@"{PrinozoPrintCode.emphasizeModeOFF}{PrinozoPrintCode.setCharSize1}");
			textLines.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}{PrinozoPrintCode.doubleStrikeModeOff}");
			textLines.Add("\n\n\n\n");
			textLines.Add($@"{PrinozoPrintCode.autoCut}");
			if (totalCount > 0)
			{
				await PrintAsync(printerIpAddress, textLines);
				if (isBlueTooth)
					PosxPrint(textLines);
			}
		}

		/// <summary>
		/// Builds a label for one item and prints it itemCount times at printerIpAddress; a count
		/// of zero or less prints nothing. The paper feed depends on two settings. With
		/// KitchenPrintAsLabelPrinter on and a printer other than the label printer, blank lines go
		/// first. With it off and the label printer itself, FeedLabelToCuttingPost goes last. With
		/// it on and the label printer, neither is added.
		/// </summary>
		private static async Task SendToLabelPrinterAsync(string printerIpAddress, SaleOrderDto _saleOrderDto, SaleOrderItemDto item, int itemCount)
		{
			List<string> textLines = new List<string>();
			// A table name gets a trailing space, and the format then adds " #". So table T5 and
			// short number 12 print "T5  #12" followed by the customer name in upper case; with no
			// table the line starts " #12".
			var tableName = !string.IsNullOrEmpty(_saleOrderDto.TableName) ? _saleOrderDto.TableName + " " : string.Empty;
			textLines.Add($@"{PrinozoPrintCode.resetPrinter}");
			if (App.KitchenPrintAsLabelPrinter && printerIpAddress != App.LabelPrinterIpAddress)
			{
				//This is to put the order # below the cutting position of Label Paper
				//Port address of label printer could be different from Kitchen printer
				textLines.Add($@"{"\n\n\n"}");
			}
			var shortOrderNumber = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
			// A null CustomerFullName gives null from ?.ToUpper(), and string concatenation treats
			// that as empty.
			textLines.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setCharSize4}{tableName} #{shortOrderNumber} " + _saleOrderDto.CustomerFullName?.ToUpper());
			if (!string.IsNullOrEmpty(_saleOrderDto.Notes))
				textLines.Add($@"{PrinozoPrintCode.setKitchenSmallSize}{_saleOrderDto.Notes}");
			textLines.Add($@"{PrinozoPrintCode.setKitchenRegularSize}{item.NameNotes}" + $@"{PrinozoPrintCode.setCharSize1}");

			textLines.Add($@"{PrinozoPrintCode.reverseModeOn}{PrinozoPrintCode.doubleStrikeModeOn}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}{PrinozoPrintCode.doubleStrikeModeOff}{PrinozoPrintCode.reverseModeOff}");
			textLines.Add("\n\n\n\n");
			//Open Cash Drawer Beeper
			if (App.UseKitchenBeeper)
			{
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
				textLines.Add(PrinozoPrintCode.openCashDrawer1);
			}
			if (!App.KitchenPrintAsLabelPrinter && printerIpAddress == App.LabelPrinterIpAddress)
			{
				//Move label paper to the cutting mark after printed
				textLines.Add($@"{PrinozoPrintCode.FeedLabelToCuttingPost}");
			}
			textLines.Add($@"{PrinozoPrintCode.autoCut}");
			// Each copy is a separate PrintAsync call with its own fallback.
			for (int i = 0; i < itemCount; i++)
			{
				await PrintAsync(printerIpAddress, textLines);
			}
		}

		/// <summary>
		/// Prints a bill for an unpaid order. It shows the header, time, short order number, table,
		/// server, customer, pickup time and notes, then item rows and totals ending with the
		/// balance due, the order barcode and a promo message. There is no try/catch or address
		/// check here; an empty address is dropped by PrintAsync.
		/// </summary>
		public static async Task PrintUnpaidReceiptAsync(string ipAddress, SaleOrderDto _saleOrderDto)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
			if (!string.IsNullOrEmpty(App.BusinessAddress))
				strList.Add(App.BusinessAddress);
			if (!string.IsNullOrEmpty(App.BusinessCityState))
				strList.Add(App.BusinessCityState);
			if (!string.IsNullOrEmpty(App.BusinessPhone))
				strList.Add(App.BusinessPhone);
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Time: {_saleOrderDto.OrderDate:MM/dd/yyyy hh:mm tt}");
			var shortTicketNo = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
			strList.Add("Order #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}{shortTicketNo}{PrinozoPrintCode.doubleStrikeModeOff}");
			if (!string.IsNullOrEmpty(_saleOrderDto.TableName))
				strList.Add("Table: " + _saleOrderDto.TableName);
			// The server shown is the first item with a ProviderName. If no item has one, the
			// order's CreatedBy is used.
			var firstItemWithTechName = _saleOrderDto.SaleOrderItems.Where(x => !string.IsNullOrEmpty(x.ProviderName)).FirstOrDefault();
			if (firstItemWithTechName != null)
			{
				strList.Add("Server: " + firstItemWithTechName.ProviderName);
			}
			else
			{
				strList.Add("Server: " + _saleOrderDto.CreatedBy);
			}
			if (!string.IsNullOrEmpty(_saleOrderDto.CustomerFullName))
				strList.Add("Customer: " + $@"{PrinozoPrintCode.emphasizeModeOn}" + _saleOrderDto.CustomerFullName + $@"{PrinozoPrintCode.emphasizeModeOFF}");
			if (_saleOrderDto.IsMobile)
			{
				strList.Add($@"Pickup/Delivery time: {_saleOrderDto.RequestDeliveryTime:MM/dd/yyyy hh:mm tt}");
			}
			if (!string.IsNullOrEmpty(_saleOrderDto.Notes))
				strList.Add("Notes: " + _saleOrderDto.Notes);
			strList.Add("\n");
			// An order with no items prints no details or totals, only the header and the barcode.
			if (_saleOrderDto.SaleOrderItems.Any())
			{
				strList.Add("" + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + "ORDER DETAILS" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
				foreach (var item in _saleOrderDto.SaleOrderItems)
				{
					var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.UnitPrice, item.Tip, item.Discount);
					foreach (var line in lineItems)
						strList.Add(line);
				}
				strList.Add($@"{PrinozoPrintCode.rightAlign}");
				strList.Add($"Subtotal: {_saleOrderDto.SubtotalBeforeTax:c}");
				if (_saleOrderDto.Discount > 0)
					strList.Add($"  ** You saved {_saleOrderDto.Discount:c} **");
				strList.Add($"Tax: {_saleOrderDto.SaleTax:c}");
				if (_saleOrderDto.Tips > 0)
					strList.Add($"Service/Tips: {_saleOrderDto.Tips:c}");
				// The total due line prints BalanceDue rather than GrandTotal.
				strList.Add($"Total due: {_saleOrderDto.BalanceDue:c}");
			}
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add(" ");
			strList.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber)}");
			if (!string.IsNullOrEmpty(App.PromoMessage))
			{
				strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
			}
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			await PrintAsync(ipAddress, strList);
		}

		/// <summary>
		/// POSX copy of PrintUnpaidReceiptAsync with identical lines.
		/// </summary>
		public static void PosxPrintUnpaidReceipt(SaleOrderDto _saleOrderDto)
		{
			List<string> strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
			if (!string.IsNullOrEmpty(App.BusinessAddress))
				strList.Add(App.BusinessAddress);
			if (!string.IsNullOrEmpty(App.BusinessCityState))
				strList.Add(App.BusinessCityState);
			if (!string.IsNullOrEmpty(App.BusinessPhone))
				strList.Add(App.BusinessPhone);
			strList.Add($@"{PrinozoPrintCode.leftAlign}");
			strList.Add($@"Time: {_saleOrderDto.OrderDate:MM/dd/yyyy hh:mm tt}");
			var shortTicketNo = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
			strList.Add("Order #: " + $@"{PrinozoPrintCode.doubleStrikeModeOn}{shortTicketNo}{PrinozoPrintCode.doubleStrikeModeOff}");
			if (!string.IsNullOrEmpty(_saleOrderDto.TableName))
				strList.Add("Table: " + _saleOrderDto.TableName);
			var firstItemWithTechName = _saleOrderDto.SaleOrderItems.Where(x => !string.IsNullOrEmpty(x.ProviderName)).FirstOrDefault();
			if (firstItemWithTechName != null)
			{
				strList.Add("Server: " + firstItemWithTechName.ProviderName);
			}
			else
			{
				strList.Add("Server: " + _saleOrderDto.CreatedBy);
			}
			if (!string.IsNullOrEmpty(_saleOrderDto.CustomerFullName))
				strList.Add("Customer: " + $@"{PrinozoPrintCode.emphasizeModeOn}" + _saleOrderDto.CustomerFullName + $@"{PrinozoPrintCode.emphasizeModeOFF}");
			if (_saleOrderDto.IsMobile)
			{
				strList.Add($@"Pickup/Delivery time: {_saleOrderDto.RequestDeliveryTime:MM/dd/yyyy hh:mm tt}");
			}
			if (!string.IsNullOrEmpty(_saleOrderDto.Notes))
				strList.Add("Notes: " + _saleOrderDto.Notes);
			strList.Add("\n");
			if (_saleOrderDto.SaleOrderItems.Any())
			{
				strList.Add("" + $@"{PrinozoPrintCode.doubleStrikeModeOn}" + "ORDER DETAILS" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
				foreach (var item in _saleOrderDto.SaleOrderItems)
				{
					var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.UnitPrice, item.Tip, item.Discount);
					foreach (var line in lineItems)
						strList.Add(line);
				}
				strList.Add($@"{PrinozoPrintCode.rightAlign}");
				strList.Add($"Subtotal: {_saleOrderDto.SubtotalBeforeTax:c}");
				if (_saleOrderDto.Discount > 0)
					strList.Add($"  ** You saved {_saleOrderDto.Discount:c} **");
				strList.Add($"Tax: {_saleOrderDto.SaleTax:c}");
				if (_saleOrderDto.Tips > 0)
					strList.Add($"Service/Tips: {_saleOrderDto.Tips:c}");
				strList.Add($"Total due: {_saleOrderDto.BalanceDue:c}");
			}
			strList.Add($@"{PrinozoPrintCode.centerAlign}");
			strList.Add(" ");
			strList.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber)}");
			if (!string.IsNullOrEmpty(App.PromoMessage))
			{
				strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
			}
			strList.Add("\n\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			PosxPrint(strList);
		}

		/// <summary>
		/// Card receipt for one payment on an order: invoice barcode, header, status and order
		/// number, then the order's item rows and totals when saleOrderDto is given. A balance
		/// banner, the card fields, the amounts and the tip or signature lines follow. A paymentId
		/// above zero adds a QR code of the id. One copy is printed, and exceptions are rewrapped.
		/// </summary>
		internal static async Task PrintPaymentReceipt(string ipAddress, EMVSaleResponse response, SaleOrderDto saleOrderDto, bool signed, long paymentId = 0)
		{
			try
			{
				List<string> strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(response.TranResponse.InvoiceNo)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}{PrinozoPrintCode.setCharSize2}" + response.CmdResponse.CmdStatus + $@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.doubleStrikeModeOff}");
				strList.Add($@"{PrinozoPrintCode.leftAlign}");
				// Invoice numbers under 9 characters print as they are, together with the POS
				// station. Longer ones are shortened by StringHelpers.GetShortOrderNumber and
				// print without the station line.
				if (response.TranResponse.InvoiceNo.Length < 9)
				{
					strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}" + response.TranResponse.InvoiceNo + $@"{PrinozoPrintCode.setCharSize1}");
					// With no order, or an order without a TerminalId, the station line prints
					// empty.
					var terminalId = saleOrderDto?.TerminalId?.ToUpper() ?? "";
					strList.Add($"POS Station: {terminalId}");
				}
				else
					strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}" + $"{StringHelpers.GetShortOrderNumber(response.TranResponse.InvoiceNo)}" + $@"{PrinozoPrintCode.setCharSize1}");

				strList.Add("Time: " + response.TranResponse.Date + " " + response.TranResponse.Time);
				strList.Add("Operator: " + response.TranResponse.OperatorID + "\n");
				// Order details are optional. A null saleOrderDto prints only the payment part of
				// the receipt.
				if (saleOrderDto != null)
				{
					//print order details
					strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "Details:" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
					foreach (var item in saleOrderDto.SaleOrderItems)
					{
						var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.UnitPrice, item.Tip, item.Discount);
						foreach (var line in lineItems)
							strList.Add(line);
					}
					strList.Add($@"{PrinozoPrintCode.rightAlign}");
					strList.Add($"Subtotal: {saleOrderDto.SubtotalBeforeTax:c}");
					if (saleOrderDto.Discount > 0)
						strList.Add($"  ** You saved {saleOrderDto.Discount:c} **");
					// Tax is left out when it is zero or less, unlike the unpaid bill, which
					// always shows it.
					if (saleOrderDto.SaleTax > 0)
						strList.Add($"Tax: {saleOrderDto.SaleTax:c}");
					strList.Add($@"{PrinozoPrintCode.leftAlign}" + "\n");
				}
				// Remaining balance is the order's BalanceDue minus what this authorization pays on it
				// (less its tip, cash back and surcharge). For example, 100.00 due with 60.00
				// authorized and no tip shows "Balance Due: $40.00". The
				// banner needs more than 0.01. A difference of exactly one cent, zero, or a
				// negative value, as when the amount is overpaid, prints no banner.
				var balanceDue = (saleOrderDto?.BalanceDue ?? 0) - (response.TranResponse.Amount.Authorize - response.TranResponse.Amount.Gratuity - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Surcharge);
				if (balanceDue > 0.01M)
				{
					strList.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.reverseModeOn}{PrinozoPrintCode.setCharSize4}Balance Due: {balanceDue:c}");
					strList.Add($@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.reverseModeOff}{PrinozoPrintCode.leftAlign}" + "\n");
				}

				if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
					strList.Add("Transaction #: " + $@"{PrinozoPrintCode.setCharSize2}" + response.TranResponse.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
				if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
					strList.Add("Authorization Code: " + response.TranResponse.AuthCode);
				if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
					strList.Add("Card Number: " + response.TranResponse.AcctNo);
				if (!string.IsNullOrEmpty(response.TranResponse.CardType))
					strList.Add("Card type: " + response.TranResponse.CardType);
				if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
					strList.Add("Entry Type: " + response.TranResponse.EntryMethod);
				if (!string.IsNullOrEmpty(response.TranResponse.ApplicationLabel))
					strList.Add("Terminal S/N: " + response.TranResponse.ApplicationLabel);

				// Here Sales also subtracts the surcharge, which is printed separately as Non cash
				// adj. Example: Authorize 103.00 with Surcharge 3.00 and no tip gives Sales
				// $100.00, Non cash adj $3.00 and Paid Amount $103.00.
				decimal paidAmt = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity - response.TranResponse.Amount.Surcharge;
				strList.Add($"Sales: {paidAmt:c}");
				if (response.TranResponse.Amount.CashBack > 0)
					strList.Add($"Cashback: {response.TranResponse.Amount.CashBack:c}");
				if (response.TranResponse.Amount.Gratuity > 0)
					strList.Add($"Tips: {response.TranResponse.Amount.Gratuity:c}");
				if (response.TranResponse.Amount.Surcharge > 0)
					strList.Add($"Non cash adj: {response.TranResponse.Amount.Surcharge:c}");
				strList.Add($"Paid Amount: {PrinozoPrintCode.setCharSize2}{response.TranResponse.Amount.Authorize:c}{PrinozoPrintCode.setCharSize1}" + "\n");
				if (response.TranResponse.Amount.Gratuity == 0)
				{
					if (string.IsNullOrEmpty(response.TranResponse.TranCode))
						response.TranResponse.TranCode = string.Empty;
					if (response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
					{
						strList.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Tips: " + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
						if (App.ShowTipRecommendation)
							strList.Add($"{App.Tip1:P0}:{response.TranResponse.Amount.Authorize * App.Tip1:c}; {App.Tip2:P0}:{response.TranResponse.Amount.Authorize * App.Tip2:c}; {App.Tip3:P0}:{response.TranResponse.Amount.Authorize * App.Tip3:c}" + "\n");
						else
							strList.Add("\n");

						strList.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Total:" + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
					}
				}
				strList.Add($@"{PrinozoPrintCode.centerAlign}");
				strList.Add($@"I agree to pay above total amount ");
				strList.Add($@"according to card issuer agreement.");
				strList.Add("\n\n");
				if (signed)
					strList.Add(" DIGITAL SIGNATURE CAPTURED ");
				else
					strList.Add($@"X_________________________");
				strList.Add(" " + response.TranResponse.CardHolder);
				strList.Add($@"{PrinozoPrintCode.centerAlign}");
				// The QR code holds the payment id as text, so id 42 is encoded as "42".
				if (paymentId > 0)
					strList.Add($@"{PrinozoPrintCode.GetQRCodeString(string.Format($"{paymentId}"))}" ?? "");
				if (!string.IsNullOrEmpty(App.PromoMessage))
				{
					strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
				}
				strList.Add($@"Printed {DateTime.Now}");
				strList.Add($"{App.TerminalName}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Built-in printer version of the card receipt. Item lines pass the line's subtotal plus
		/// tax divided by quantity as the price, and CreateItemLines multiplies that back by
		/// quantity. Sales here does not subtract the surcharge.
		/// </summary>
		internal static void PosxPrintPaymentReceipt(EMVSaleResponse response, SaleOrderDto saleOrderDto, bool signed, long paymentId = 0)
		{
			try
			{
				List<string> strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(response.TranResponse.InvoiceNo)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}{PrinozoPrintCode.setCharSize2}" + response.CmdResponse.CmdStatus + $@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.doubleStrikeModeOff}");
				strList.Add($@"{PrinozoPrintCode.leftAlign}");
				if (response.TranResponse.InvoiceNo.Length < 9)
				{
					strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}" + response.TranResponse.InvoiceNo + $@"{PrinozoPrintCode.setCharSize1}");
					var terminalId = saleOrderDto?.TerminalId?.ToUpper() ?? "";
					strList.Add($"POS Station: {terminalId}");
				}
				else
					strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}" + $"{StringHelpers.GetShortOrderNumber(response.TranResponse.InvoiceNo)}" + $@"{PrinozoPrintCode.setCharSize1}");
				strList.Add("Time: " + response.TranResponse.Date + " " + response.TranResponse.Time);
				strList.Add("Operator: " + response.TranResponse.OperatorID + "\n");
				if (saleOrderDto != null)
				{
					//print order details
					strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "Details:" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
					foreach (var item in saleOrderDto.SaleOrderItems)
					{
						// Example: SubtotalBeforeTax 20.00, SaleTax 1.60 and Quantity 2 pass a
						// price of 10.80, so CreateItemLines prints the row with $21.60. A
						// Quantity of 0 passes price 0, which still shows a $0.00 column.
						var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.Quantity != 0 ? (item.SubtotalBeforeTax + item.SaleTax) / item.Quantity : 0, item.Tip, item.Discount);
						foreach (var line in lineItems)
							strList.Add(line);
					}
					// No subtotal, discount or tax lines follow the items here, and alignment goes
					// back to left.
					strList.Add($@"{PrinozoPrintCode.leftAlign}" + "\n");
				}
				var balanceDue = (saleOrderDto?.BalanceDue ?? 0) - (response.TranResponse.Amount.Authorize - response.TranResponse.Amount.Gratuity - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Surcharge);
				if (balanceDue > 0.01M)
				{
					// The banner is shown in large print between asterisks instead of reverse
					// mode. The same 0.01 threshold applies.
					strList.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.setCharSize4}* Balance Due: {balanceDue:c} *");
					strList.Add($@"{PrinozoPrintCode.setCharSize1}{PrinozoPrintCode.leftAlign}" + "\n");
				}
				if (!string.IsNullOrEmpty(response.TranResponse.RecordNo))
					strList.Add("Transaction #: " + $@"{PrinozoPrintCode.setCharSize4}" + response.TranResponse.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
				if (!string.IsNullOrEmpty(response.TranResponse.AuthCode))
					strList.Add("Authorization Code: " + response.TranResponse.AuthCode);
				if (!string.IsNullOrEmpty(response.TranResponse.AcctNo))
					strList.Add("Card Number: " + response.TranResponse.AcctNo);
				if (!string.IsNullOrEmpty(response.TranResponse.CardType))
					strList.Add("Card type: " + response.TranResponse.CardType);
				if (!string.IsNullOrEmpty(response.TranResponse.EntryMethod))
					strList.Add("Entry Type: " + response.TranResponse.EntryMethod);
				if (!string.IsNullOrEmpty(response.TranResponse.ApplicationLabel))
					strList.Add("Terminal S/N: " + response.TranResponse.ApplicationLabel);

				// Sales here subtracts only cash back and tip. With a 3.00 surcharge on 103.00 it
				// shows $103.00 and also lists the surcharge below.
				var donationdAmt = response.TranResponse.Amount.Authorize - response.TranResponse.Amount.CashBack - response.TranResponse.Amount.Gratuity;
				strList.Add($"Sales: {donationdAmt:c}");
				if (response.TranResponse.Amount.CashBack > 0)
					strList.Add($"Cashback: {response.TranResponse.Amount.CashBack:c}");
				if (response.TranResponse.Amount.Gratuity > 0)
					strList.Add($"Tips: {response.TranResponse.Amount.Gratuity:c}");
				if (response.TranResponse.Amount.Surcharge > 0)
					strList.Add($"Non cash adj: {response.TranResponse.Amount.Surcharge:c}");
				strList.Add($"{PrinozoPrintCode.emphasizeModeOn}Paid Amount: {response.TranResponse.Amount.Authorize:c}{PrinozoPrintCode.emphasizeModeOFF}" + "\n");
				if (response.TranResponse.Amount.Gratuity == 0)
				{
					if (string.IsNullOrEmpty(response.TranResponse.TranCode))
						response.TranResponse.TranCode = string.Empty;
					if (response.TranResponse.TranCode.ToUpper() == "CREDIT" && App.AskTip)
					{
						strList.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Tips: " + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
						if (App.ShowTipRecommendation)
							strList.Add($"{App.Tip1:P0}:{response.TranResponse.Amount.Authorize * App.Tip1:c}; {App.Tip2:P0}:{response.TranResponse.Amount.Authorize * App.Tip2:c}; {App.Tip3:P0}:{response.TranResponse.Amount.Authorize * App.Tip3:c}" + "\n");
						else
							strList.Add("\n");
						strList.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + $"Total:" + $@"{PrinozoPrintCode.emphasizeModeOFF}" + " $______________________");
					}
				}
				strList.Add($@"{PrinozoPrintCode.centerAlign}");
				strList.Add($@"I agree to pay above total amount ");
				strList.Add($@"according to card issuer agreement.");
				strList.Add("\n\n");
				if (signed)
					strList.Add(" DIGITAL SIGNATURE CAPTURED ");
				else
					strList.Add($@"X_________________________");
				strList.Add(" " + response.TranResponse.CardHolder);
				strList.Add(" ");
				if (paymentId > 0)
					strList.Add($@"{PrinozoPrintCode.centerAlign}{PrinozoPrintCode.GetQRCodeString(string.Format($"{paymentId}"))}{PrinozoPrintCode.leftAlign}");
				strList.Add($@"Printed {DateTime.Now}");
				strList.Add($"{App.TerminalName}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		// this function is for orders that have been already paid or No Charged.
		public static async Task PrintPaidReceiptAsync(string ipAddress, SaleOrderDto _saleOrderDto)
		{
			// An empty address or a null order returns before anything is built or fetched.
			if (string.IsNullOrEmpty(ipAddress))
				return;

			if (_saleOrderDto == null)
				return;
			try
			{
				var strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);

				strList.Add(PrinozoPrintCode.leftAlign);
				var shortTicketNo = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
				strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}{shortTicketNo}{PrinozoPrintCode.setCharSize1}");
				strList.Add($@"Time: {_saleOrderDto.OrderDate:MM/dd/yyyy hh:mm tt}");
				if (!string.IsNullOrEmpty(_saleOrderDto.TableName))
					strList.Add("Table: " + _saleOrderDto.TableName);
				var firstItemWithTechName = _saleOrderDto.SaleOrderItems.Where(x => !string.IsNullOrEmpty(x.ProviderName)).FirstOrDefault();
				if (firstItemWithTechName != null)
				{
					strList.Add("Server: " + firstItemWithTechName.ProviderName);
				}
				else
				{
					strList.Add("Server: " + _saleOrderDto.CreatedBy);
				}
				// A positive CustomerId triggers an awaited API call to customers?cid=... while
				// the receipt is being built. A null result leaves out the phone and points lines.
				if (_saleOrderDto.CustomerId > 0)
				{
					strList.Add("Customer: " + _saleOrderDto.CustomerFullName);
					//print customer's phone number and loyalty point
					var customerDto = new CustomerDto();
					var custCaller = new PrinozoApi<CustomerDto>();
					customerDto = await custCaller.GetAsync($"customers?cid={_saleOrderDto.CustomerId}");
					if (customerDto != null)
					{
						strList.Add($"Phone: {customerDto.Phone}");
						// The custom format #,# adds thousands separators and prints nothing at
						// all for 0 points. For example 1500 shows 1,500 in a US culture.
						strList.Add($"Reward points: {customerDto.RewardPoints:#,#}");
					}
				}

				strList.Add("\n");
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "ORDER DETAILS" + $@"{ PrinozoPrintCode.doubleStrikeModeOff}");
				foreach (var item in _saleOrderDto.SaleOrderItems)
				{
					var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.UnitPrice, item.Tip, item.Discount);
					foreach (var line in lineItems)
						strList.Add(line);
				}
				strList.Add($@"{PrinozoPrintCode.rightAlign}");
				strList.Add($"Subtotal: {_saleOrderDto.SubtotalBeforeTax:c}");
				if (_saleOrderDto.Discount > 0)
					strList.Add($"  ** You saved {_saleOrderDto.Discount:c} **");
				if (_saleOrderDto.SaleTax > 0)
					strList.Add($"Tax: {_saleOrderDto.SaleTax:c}");
				if (_saleOrderDto.Tips > 0)
					strList.Add($"Tips: {_saleOrderDto.Tips:c}");
				if (_saleOrderDto.Cashback > 0)
					strList.Add($"Cash back: {_saleOrderDto.Cashback:c}");
				if (_saleOrderDto.Surcharge > 0)
					strList.Add($"Non cash adj: {_saleOrderDto.Surcharge:c}");
				strList.Add($"Total: {_saleOrderDto.GrandTotal:c}");
				//check for coupon
				var totalCoupon = _saleOrderDto.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
				if (totalCoupon > 0)
				{
					strList.Add($"{PrinozoPrintCode.doubleStrikeModeOn}** You pay {_saleOrderDto.GrandTotal - totalCoupon:c} **");
					strList.Add($"** Coupon saving {totalCoupon:c} **");
				}
				strList.Add($@"{PrinozoPrintCode.leftAlign}");
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "PAYMENTS:" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
				strList.Add(" ");
				foreach (var payment in _saleOrderDto.Payments)
				{
					// The method name is printed before the switch, so a skipped cash payment
					// still leaves its name line.
					strList.Add(payment.PaymentMethod.ToUpper() ?? "");
					switch (payment.PaymentMethod.ToUpper())
					{
						case "CASH":
							// continue moves to the next payment, so cash entries with zero or
							// negative amounts show only the name line above. For example, a CASH
							// payment of 0 prints "CASH" and nothing else.
							if (payment.Amount <= 0) continue;
							strList.Add($"Paid Amount: {payment.Amount:c}");
							strList.Add($"Tender: {payment.Tender:c}");
							strList.Add($"Change: {payment.Change:c}");
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
						case "BANKCARD":
							if (!string.IsNullOrEmpty(payment.RecordNo))
								strList.Add("Transaction # : " + $@"{PrinozoPrintCode.setCharSize2}" + payment.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
							if (payment.Sales > 0)
								strList.Add($"Sales: {payment.Sales:c}");
							if (payment.Gratuity > 0)
								strList.Add($"Tips: {payment.Gratuity:c}");
							if (payment.Surcharge > 0)
								strList.Add($"Non cash adj: {payment.Surcharge:c}");
							// Zero or negative bank card amounts are labeled voided or refunded; a
							// zero amount falls in this branch too.
							if (payment.Amount > 0)
								strList.Add($"PAID Amount: {PrinozoPrintCode.setCharSize2}{payment.Amount:c}{PrinozoPrintCode.setCharSize1}");
							else
								strList.Add($"VOIDED/REFUNDED Amount: {PrinozoPrintCode.setCharSize2}{payment.Amount:c}{PrinozoPrintCode.setCharSize1}");
							if (!string.IsNullOrEmpty(payment.Ref))
								strList.Add("Ref#: " + payment.Ref);
							if (!string.IsNullOrEmpty(payment.AuthCode))
								strList.Add("Authorization Code: " + payment.AuthCode);
							if (!string.IsNullOrEmpty(payment.AcctNo))
								strList.Add("Card Number: " + payment.AcctNo);
							if (!string.IsNullOrEmpty(payment.CardType))
								strList.Add("Card type: " + payment.CardType);
							if (!string.IsNullOrEmpty(payment.EntryMethod))
								strList.Add("Entry Type: " + payment.EntryMethod);
							if (!string.IsNullOrEmpty(payment.ServerDate))
								strList.Add($"Time: " + payment.ServerDate + " " + payment.ServerTime);
							strList.Add($"Cashier: {payment.UserTrace:c}");
							if (!string.IsNullOrEmpty(payment.ApplicationLabel))
								strList.Add("Terminal S/N: " + payment.ApplicationLabel);
							break;
						case "GIFTCARD":
							strList.Add($"Amount: {payment.Amount:c}");
							strList.Add($"Time: {payment.Time}");
							if (!string.IsNullOrEmpty(payment.Ref))
							{
								strList.Add($"Gift Card#: {payment.Ref}");
								// Each gift card payment with a reference makes its own awaited
								// balance lookup. A card that is not found shows $0.00.
								var giftCardBalance = await GetGiftCardBalance(payment.Ref);
								strList.Add($"Gift Card balance: {giftCardBalance:c}");
							}
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
						// All other methods, coupons included, print amount, reference and
						// cashier.
						default:
							strList.Add($"Amount: {payment.Amount:c}");
							if (!string.IsNullOrEmpty(payment.Ref))
								strList.Add($"Ref#: {payment.Ref}");
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
					}
				}
				if (!string.IsNullOrEmpty(App.PromoMessage))
				{
					strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
				}
				strList.Add($@"{PrinozoPrintCode.centerAlign}Printed {DateTime.Now}");
				strList.Add($"{App.TerminalName}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintPaidReceiptAsync. It stays async because of the customer and gift card
		/// lookups, and it has no address to check, only the null order guard.
		/// </summary>
		public static async Task PosxPrintPaidReceiptAsync(SaleOrderDto _saleOrderDto)
		{
			if (_saleOrderDto == null)
				return;
			try
			{
				var strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_saleOrderDto.OrderNumber)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);

				strList.Add(PrinozoPrintCode.leftAlign);
				var shortTicketNo = !string.IsNullOrEmpty(_saleOrderDto.ShortOrderNumber) ? _saleOrderDto.ShortOrderNumber : _saleOrderDto.LocalId.ToString();
				strList.Add("Order/Ticket #: " + $@"{PrinozoPrintCode.setCharSize4}{shortTicketNo}{PrinozoPrintCode.setCharSize1}");
				strList.Add($@"Time: {_saleOrderDto.OrderDate:MM/dd/yyyy hh:mm tt}");
				if (!string.IsNullOrEmpty(_saleOrderDto.TableName))
					strList.Add("Table: " + _saleOrderDto.TableName);
				var firstItemWithTechName = _saleOrderDto.SaleOrderItems.Where(x => !string.IsNullOrEmpty(x.ProviderName)).FirstOrDefault();
				if (firstItemWithTechName != null)
				{
					strList.Add("Server: " + firstItemWithTechName.ProviderName);
				}
				else
				{
					strList.Add("Server: " + _saleOrderDto.CreatedBy);
				}
				if (_saleOrderDto.CustomerId > 0)
				{
					strList.Add("Customer: " + _saleOrderDto.CustomerFullName);
					//print customer's phone number and loyalty point
					var customerDto = new CustomerDto();
					var custCaller = new PrinozoApi<CustomerDto>();
					customerDto = await custCaller.GetAsync($"customers?cid={_saleOrderDto.CustomerId}");
					if (customerDto != null)
					{
						strList.Add($"Phone: {customerDto.Phone}");
						strList.Add($"Reward points: {customerDto.RewardPoints:#,#}");
					}
				}
				strList.Add("\n");
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "ORDER DETAILS" + $@"{ PrinozoPrintCode.doubleStrikeModeOff}");
				foreach (var item in _saleOrderDto.SaleOrderItems)
				{
					var lineItems = CreateItemLines(item.Quantity, item.NameNotes, item.UnitPrice, item.Tip, item.Discount);
					foreach (var line in lineItems)
						strList.Add(line);
				}
				strList.Add($@"{PrinozoPrintCode.rightAlign}");
				strList.Add($"Subtotal: {_saleOrderDto.SubtotalBeforeTax:c}");
				if (_saleOrderDto.Discount > 0)
					strList.Add($"  ** You saved {_saleOrderDto.Discount:c} **");
				if (_saleOrderDto.SaleTax > 0)
					strList.Add($"Tax: {_saleOrderDto.SaleTax:c}");
				if (_saleOrderDto.Tips > 0)
					strList.Add($"Tips: {_saleOrderDto.Tips:c}");
				if (_saleOrderDto.Cashback > 0)
					strList.Add($"Cash back: {_saleOrderDto.Cashback:c}");
				if (_saleOrderDto.Surcharge > 0)
					strList.Add($"Non cash adj: {_saleOrderDto.Surcharge:c}");
				strList.Add($"Total: {_saleOrderDto.GrandTotal:c}");
				var totalCoupon = _saleOrderDto.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
				if (totalCoupon > 0)
				{
					strList.Add($"{PrinozoPrintCode.doubleStrikeModeOn}** You pay {_saleOrderDto.GrandTotal - totalCoupon:c} **");
					strList.Add($"** Coupon saving {totalCoupon:c} **");
				}
				strList.Add($@"{PrinozoPrintCode.leftAlign}");
				strList.Add($@"{PrinozoPrintCode.doubleStrikeModeOn}" + "PAYMENTS:" + $@"{PrinozoPrintCode.doubleStrikeModeOff}");
				strList.Add(" ");
				foreach (var payment in _saleOrderDto.Payments)
				{
					strList.Add(payment.PaymentMethod.ToUpper() ?? "");
					switch (payment.PaymentMethod.ToUpper())
					{
						case "CASH":
							if (payment.Amount <= 0) continue;
							strList.Add($"Paid Amount: {payment.Amount:c}");
							strList.Add($"Tender: {payment.Tender:c}");
							strList.Add($"Change: {payment.Change:c}");
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
						case "BANKCARD":
							if (!string.IsNullOrEmpty(payment.RecordNo))
								strList.Add("Transaction # : " + $@"{PrinozoPrintCode.setCharSize2}" + payment.RecordNo + $@"{PrinozoPrintCode.setCharSize1}");
							if (payment.Sales > 0)
								strList.Add($"Sales: {payment.Sales:c}");
							if (payment.Gratuity > 0)
								strList.Add($"Tips: {payment.Gratuity:c}");
							if (payment.Surcharge > 0)
								strList.Add($"Non cash adj: {payment.Surcharge:c}");
							if (payment.Amount > 0)
								strList.Add($"PAID Amount: {PrinozoPrintCode.setCharSize2}{payment.Amount:c}{PrinozoPrintCode.setCharSize1}");
							else
								strList.Add($"VOIDED/REFUNDED Amount: {PrinozoPrintCode.setCharSize2}{payment.Amount:c}{PrinozoPrintCode.setCharSize1}");
							if (!string.IsNullOrEmpty(payment.Ref))
								strList.Add("Ref#: " + payment.Ref);
							if (!string.IsNullOrEmpty(payment.AuthCode))
								strList.Add("Authorization Code: " + payment.AuthCode);
							if (!string.IsNullOrEmpty(payment.AcctNo))
								strList.Add("Card Number: " + payment.AcctNo);
							if (!string.IsNullOrEmpty(payment.CardType))
								strList.Add("Card type: " + payment.CardType);
							if (!string.IsNullOrEmpty(payment.EntryMethod))
								strList.Add("Entry Type: " + payment.EntryMethod);
							if (!string.IsNullOrEmpty(payment.ServerDate))
								strList.Add($"Time: " + payment.ServerDate + " " + payment.ServerTime);
							strList.Add($"Cashier: {payment.UserTrace:c}");
							if (!string.IsNullOrEmpty(payment.ApplicationLabel))
								strList.Add("Terminal S/N: " + payment.ApplicationLabel);
							break;
						case "GIFTCARD":
							strList.Add($"Amount: {payment.Amount:c}");
							strList.Add($"Time: {payment.Time}");
							if (!string.IsNullOrEmpty(payment.Ref))
							{
								strList.Add($"Gift Card#: {payment.Ref}");
								var giftCardBalance = await GetGiftCardBalance(payment.Ref);
								strList.Add($"Gift Card balance: {giftCardBalance:c}");
							}
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
						default:
							strList.Add($"Amount: {payment.Amount:c}");
							if (!string.IsNullOrEmpty(payment.Ref))
								strList.Add($"Ref#: {payment.Ref}");
							strList.Add($"Cashier: {payment.UserTrace:c}");
							strList.Add(" ");
							break;
					}
				}
				if (!string.IsNullOrEmpty(App.PromoMessage))
				{
					strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
				}
				strList.Add($@"{PrinozoPrintCode.centerAlign}Printed {DateTime.Now}");
				strList.Add($"{App.TerminalName}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Sends the text receipt from CreateCustomerReceipt through the given ICardPayment's
		/// PrintText and awaits it.
		/// </summary>
		public static async Task PrintPoslinkPaidReceipt(ICardPayment paymentService, SaleOrderDto _saleOrderDto)
		{
			await paymentService.PrintText(CreateCustomerReceipt(_saleOrderDto));
		}

		/// <summary>
		/// This method is async void, so the caller cannot await it or catch its exceptions, and
		/// control returns to the caller at the first incomplete await. It creates a new Poslink
		/// and leaves building the receipt to PrintCustomerReceipt.
		/// </summary>
		public static async void PrintPoslinkCustomerReceipt(SaleOrderDto _saleOrderDto)
		{
			Poslink service = new Poslink();
			await service.PrintCustomerReceipt(_saleOrderDto);
		}

		/// <summary>
		/// Builds the text-only receipt for the payment device. The backslash prefixes in each line
		/// are passed to the device as they are. No printer control codes from PrinozoPrintCode are
		/// used here.
		/// </summary>
		private static PrintTextRequest CreateCustomerReceipt(SaleOrderDto order)
		{
			PrintTextRequest _request = new PrintTextRequest();

			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\C{App.BusinessName}" });
			if (!string.IsNullOrEmpty(App.BusinessAddress))
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\C{App.BusinessAddress}" });
			if (!string.IsNullOrEmpty(App.BusinessCityState))
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\C{App.BusinessCityState}" });
			if (!string.IsNullOrEmpty(App.BusinessPhone))
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\C{App.BusinessPhone}" });

			var ticketNumber = !string.IsNullOrEmpty(order.ShortOrderNumber) ? order.ShortOrderNumber : order.LocalId.ToString();
			// The ticket number uses the same fallback to LocalId as the network receipts.
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\C\3TICKET #: {ticketNumber}" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LDate:\R{order.OrderDate:MM/dd/yyyy}" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTime:\R{order.OrderDate:hh:mm tt}" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LOrder #:\R{order.OrderNumber}" });
			if (!string.IsNullOrEmpty(order.TableName))
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTable:\R{order.TableName}" });

			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\CORDER DETAILS " });

			foreach (var item in order.SaleOrderItems)
			{
				// Salon businesses get the item's tip appended to the item line. For other
				// businesses that slot is an empty string.
				var techName = item.Tip > 0 && App.BusinessType.ToUpper().Contains("SALON") ? $@"Tip: {item.Tip:c}" : "";
				// Fractional quantities print as they are, and whole ones are truncated so 2.00
				// prints 2. The amount at the right is the item's SubtotalBeforeTax, not its unit
				// price.
				if (item.Quantity - Math.Truncate(item.Quantity) > 0)
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\L{item.Quantity}x  {item.NameNotes} {techName}\R{item.SubtotalBeforeTax:c}" });
				else
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\L{Math.Truncate(item.Quantity)}x  {item.NameNotes} {techName}\R{item.SubtotalBeforeTax:c}" });
			}
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@" " });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LSUBTOTAL:\R{order.SubtotalBeforeTax:c}" });
			if (order.SaleTax > 0)
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTAX:\R{order.SaleTax:c}" });
			if (order.Tips > 0)
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTIPS:\R{order.Tips:c}" });
			if (order.Surcharge > 0)
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LNON CASH ADJ:\R{order.Surcharge:c}" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTOTAL:\R{order.GrandTotal:c}" });
			//check for coupon
			var totalCoupon = order.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
			if (totalCoupon > 0)
			{
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\R** You pay {order.GrandTotal - totalCoupon:c} **" });
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\R** Coupon saving {totalCoupon:c} **" });
			}
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\CPAYMENTS " });
			// Every payment is listed here. Zero cash entries are not skipped as they are on the
			// printer receipts.
			foreach (var payment in order.Payments)
			{
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\L{payment.PaymentMethod}" });
				if (!string.IsNullOrEmpty(payment.RecordNo))
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LTransaction #:\R{payment.RecordNo}" });
				if (!string.IsNullOrEmpty(payment.AuthCode))
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LAuth code #:\R{payment.AuthCode}" });
				// The card number prints after four asterisks, followed by AcctNo as stored.
				if (!string.IsNullOrEmpty(payment.AcctNo))
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LCard #:\R****{payment.AcctNo}" });
				if (!string.IsNullOrEmpty(payment.CardType))
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LCard type:\R{payment.CardType}" });
				if (payment.Gratuity > 0)
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\L - Tips:\R{payment.Gratuity:c}" });
				if (payment.Cashback > 0)
					_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\L - Cashback:\R{payment.Cashback:c}" });
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LPaid amount:\R{payment.Amount:c}" });
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\LOperator:\R{payment.OperatorId}" });
				_request.PrintData.PrintLines.Add(new PrintLine { content = $@" " });
			}
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\CCustomer copy" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = $@"\CPrinted:{DateTime.Now:MM/dd/yyyy hh:mm tt}" });
			_request.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });

			return _request;
		}

		/// <summary>
		/// Prints a gift card slip: a barcode and a QR code of the card number, the card number at
		/// size 2, the activation time, and CurrentBalance labeled as the amount. An empty address
		/// or a null card returns at once, and exceptions are rewrapped.
		/// </summary>
		public static async Task PrintGiftCardReceipt(string ipAddress, GiftCardDto _giftCardDto)
		{
			if (string.IsNullOrEmpty(ipAddress))
				return;

			if (_giftCardDto == null)
				return;
			try
			{
				var strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_giftCardDto.CardNumber)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);

				strList.Add(PrinozoPrintCode.leftAlign);
				strList.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.doubleStrikeModeOn + "GIFT CARD" + PrinozoPrintCode.doubleStrikeModeOff);
				strList.Add(PrinozoPrintCode.leftAlign);
				strList.Add($@"Card #: " + $@"{PrinozoPrintCode.setCharSize2}" + _giftCardDto.CardNumber + $@"{PrinozoPrintCode.setCharSize1}");
				strList.Add($@"Fund loaded on: {_giftCardDto.ActivationTime}");
				strList.Add($@"Amount: {PrinozoPrintCode.doubleStrikeModeOn}{_giftCardDto.CurrentBalance:c}{PrinozoPrintCode.doubleStrikeModeOff}");
				strList.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.GetQRCodeString(_giftCardDto.CardNumber));
				if (!string.IsNullOrEmpty(App.PromoMessage))
				{
					strList.Add("\n" + $@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
				}
				strList.Add("\n" + $@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of the gift card slip without the QR code. Its promo and print lines also have
		/// no leading blank line.
		/// </summary>
		public static void PosxPrintGiftCardReceipt(GiftCardDto _giftCardDto)
		{
			if (_giftCardDto == null)
				return;
			try
			{
				var strList = new List<string>();
				strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
				strList.Add($@"{PrinozoPrintCode.setHRI2}{PrinozoPrintCode.setBarCodeHeight(50)}{PrinozoPrintCode.GetBarCode128BString(_giftCardDto.CardNumber)}");
				strList.Add("\n" + App.BusinessName);
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					strList.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					strList.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					strList.Add(App.BusinessPhone);

				strList.Add(PrinozoPrintCode.leftAlign);
				strList.Add(PrinozoPrintCode.centerAlign + PrinozoPrintCode.doubleStrikeModeOn + "GIFT CARD" + PrinozoPrintCode.doubleStrikeModeOff);
				strList.Add(PrinozoPrintCode.leftAlign);
				strList.Add($@"Card #: " + $@"{PrinozoPrintCode.setCharSize2}" + _giftCardDto.CardNumber + $@"{PrinozoPrintCode.setCharSize1}");
				strList.Add($@"Fund loaded on: {_giftCardDto.ActivationTime}");
				strList.Add($@"Amount: {PrinozoPrintCode.doubleStrikeModeOn}{_giftCardDto.CurrentBalance:c}{PrinozoPrintCode.doubleStrikeModeOff}");
				if (!string.IsNullOrEmpty(App.PromoMessage))
				{
					strList.Add($@"{PrinozoPrintCode.centerAlign}{App.PromoMessage}");
				}
				strList.Add($@"{PrinozoPrintCode.centerAlign}Printed on " + $"{DateTime.Now}");
				strList.Add("\n\n\n\n");
				strList.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(strList);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints the period report: a sales summary, a sales-by-day table, payment totals by
		/// method, and, when printFullReport is set, per-user server lines and a tech table. All
		/// figures come from EndOfDayReport, and only a few are adjusted here for returns.
		/// Exceptions, such as from a null section, are rewrapped with the Printing Exception
		/// prefix.
		/// </summary>
		public static async Task PrintEndOfDayReport(string ipAddress, EndOfDayReportDto EndOfDayReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add("END OF PERIOD REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);

				//Report Lines
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				// Sales removes the return value but adds back the return tax, and SalesTax
				// removes the return tax. Example: Sales 1000, ReturnValue 54 and ReturnSaleTax 4
				// give Sales $950.00, and SaleTax 80 gives SalesTax $76.00.
				_lines.Add($"Sales: {EndOfDayReport.SaleReport.Sales - EndOfDayReport.SaleReport.ReturnValue + EndOfDayReport.SaleReport.ReturnSaleTax:c}");
				_lines.Add($"SalesTax: {EndOfDayReport.SaleReport.SaleTax - EndOfDayReport.SaleReport.ReturnSaleTax:c}");
				_lines.Add($"Tips: {EndOfDayReport.SaleReport.Tips:c}");
				_lines.Add($"Cash back: {EndOfDayReport.SaleReport.Cashback:c}");
				_lines.Add($"Return items: {EndOfDayReport.SaleReport.ReturnItemCount }");
				_lines.Add($"Return value: {EndOfDayReport.SaleReport.ReturnValue:c}");
				_lines.Add($"Discounted orders: {EndOfDayReport.SaleReport.DiscountOrderCount }");
				_lines.Add($"Discounted items: {EndOfDayReport.SaleReport.DiscountItemCount }");
				_lines.Add($"Discount value: {EndOfDayReport.SaleReport.DiscountValue:c}" + "\n");
				// TOTAL is GrandTotal less ReturnValue; for example 1100 - 54 prints $1,046.00.
				_lines.Add($"TOTAL: {EndOfDayReport.SaleReport.GrandTotal - EndOfDayReport.SaleReport.ReturnValue:c}" + "\n");

				//Daily Sales
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES BY DAY" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				_lines.Add("Date" + new string(' ', 9) + "Sales" + new string(' ', 4) + "Tips" + new string(' ', 5) + "Tax" + new string(' ', 3) + "Total");
				// The day table is skipped when the report, its SaleReport or DaySaleReports is
				// null. The column header row is still printed.
				if (EndOfDayReport?.SaleReport?.DaySaleReports != null)
				{
					foreach (var line in EndOfDayReport.SaleReport.DaySaleReports)
					{
						var date = line.Date;
						var lineItems = CreateDateReportLines(date.ToString("d"), line.Subtotal, line.Tip, line.SaleTax, line.Grandtotal);
						foreach (var li in lineItems)
							_lines.Add(li);
					}
				}

				//Payment Report
				_lines.Add("\n");
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "PAYMENT REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				// Net received sums NetAmount across all methods, so an empty list gives $0.00.
				_lines.Add($"Net received: {EndOfDayReport.PaymentReport.Sum(x => x.NetAmount):c} \n");
				_lines.Add("Type" + new string(' ', 20) + "Received" + new string(' ', 2) + "Refunded");
				foreach (var line in EndOfDayReport.PaymentReport)
				{
					var paymentLines = CreatePaymentReportLines(line.PaymentMethod, line.TotalSales, line.TotalReturns);
					foreach (var li in paymentLines)
						_lines.Add(li);
				}

				//Server Report
				if (printFullReport)
				{
					if (EndOfDayReport.DeviceUserReport != null)
					{
						_lines.Add("\n");
						_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SERVER REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
						foreach (var line in EndOfDayReport.DeviceUserReport)
						{
							_lines.Add(PrinozoPrintCode.underlineModeOn + line.DeviceUserName + PrinozoPrintCode.underlineModeOff);
							_lines.Add($"Sales: {line.SalesAmount:c} Tips: {line.TipAmount:c}");
							if (line.CashAmount > 0)
								_lines.Add($"Cash collected: {line.CashAmount:c}" + "\n");
						}
					}

					//Tech Report
					if (App.TechRequired & EndOfDayReport.ProviderReport.SalesAmount > 0)
					{
						// The tech table prints when TechRequired is on and provider sales are
						// positive. Because the test uses &, ProviderReport.SalesAmount is read in
						// both cases.
						_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "TECH REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
						_lines.Add("Name" + new string(' ', 17) + "Sales" + new string(' ', 4) + "Comm" + new string(' ', 1) + "Payable");
						foreach (var line in EndOfDayReport.ProviderReport.ProviderReports)
						{
							// Providers with no sales still appear when they logged work hours.
							// For example, 0 sales and 6 hours prints a row of $0.00 values
							// followed by the hours line.
							if (line.Sales > 0 || line.TotalWorkHours > 0)
							{
								var techLines = CreateProviderLines(line.ProviderName, line.Sales, line.Commission, line.Payable, line.TotalWorkHours);
								foreach (var l in techLines)
									_lines.Add(l);
							}
						}
					}
				}

				//Footer
				_lines.Add($"{PrinozoPrintCode.centerAlign}\nPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add($"\n\n\n");
				_lines.Add($"{PrinozoPrintCode.autoCut}");

				await PrintAsync(ipAddress, _lines);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of the period report with a different layout. Each day is two free-text lines
		/// instead of a column table, each payment method takes three lines, and tech rows are
		/// filtered on Payable above zero. DaySaleReports is used here without a null check.
		/// </summary>
		public static void PosxPrintEndOfDayReport(EndOfDayReportDto EndOfDayReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add("END OF PERIOD REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);

				//Report Lines
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				_lines.Add($"Sales: {EndOfDayReport.SaleReport.Sales - EndOfDayReport.SaleReport.ReturnValue + EndOfDayReport.SaleReport.ReturnSaleTax:c}");
				_lines.Add($"SalesTax: {EndOfDayReport.SaleReport.SaleTax - EndOfDayReport.SaleReport.ReturnSaleTax:c}");
				_lines.Add($"Tips: {EndOfDayReport.SaleReport.Tips:c}");
				_lines.Add($"Cash back: {EndOfDayReport.SaleReport.Cashback:c}");
				_lines.Add($"Return items: {EndOfDayReport.SaleReport.ReturnItemCount }");
				_lines.Add($"Return value: {EndOfDayReport.SaleReport.ReturnValue:c}");
				_lines.Add($"Discounted orders: {EndOfDayReport.SaleReport.DiscountOrderCount }");
				_lines.Add($"Discounted items: {EndOfDayReport.SaleReport.DiscountItemCount }");
				_lines.Add($"Discount value: {EndOfDayReport.SaleReport.DiscountValue:c}" + "\n");
				_lines.Add($"TOTAL: {EndOfDayReport.SaleReport.GrandTotal - EndOfDayReport.SaleReport.ReturnValue:c}" + "\n");

				//Daily Sales
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES BY DAY" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				foreach (var line in EndOfDayReport.SaleReport.DaySaleReports)
				{
					_lines.Add($"{line.Date:MM/dd/yyyy} {line.OrderCount} tickets. Grandtotal: {line.Grandtotal:c}");
					_lines.Add($"Subtotal: {line.Subtotal:c} Tax: {line.SaleTax:c} Tip: {line.Tip:c}\n");
				}

				//Payment Report
				_lines.Add("\n");
				_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "PAYMENT REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
				_lines.Add($"Net received: {EndOfDayReport.PaymentReport.Sum(x => x.NetAmount):c} \n");
				foreach (var line in EndOfDayReport.PaymentReport)
				{
					_lines.Add(line.PaymentMethod ?? "");
					_lines.Add($"Received: {line.TotalSales:c}");
					_lines.Add($"Refunded: {line.TotalReturns:c}" + "\n");
				}

				//Server Report
				if (printFullReport)
				{
					if (EndOfDayReport.DeviceUserReport != null)
					{
						_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SERVER REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
						foreach (var line in EndOfDayReport.DeviceUserReport)
						{
							_lines.Add(PrinozoPrintCode.underlineModeOn + line.DeviceUserName + PrinozoPrintCode.underlineModeOff);
							_lines.Add($"Sales: {line.SalesAmount:c} Tips: {line.TipAmount:c}");
							if (line.CashAmount > 0)
								_lines.Add($"Cash collected: {line.CashAmount:c}" + "\n");
						}
					}

					//Tech Report
					if (App.TechRequired & EndOfDayReport.ProviderReport.SalesAmount > 0)
					{
						_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "TECH REPORT" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
						_lines.Add("Name" + new string(' ', 17) + "Sales" + new string(' ', 4) + "Comm" + new string(' ', 1) + "Payable");
						foreach (var line in EndOfDayReport.ProviderReport.ProviderReports)
						{
							if (line.Payable > 0)
							{
								var techLines = CreateProviderLines(line.ProviderName, line.Sales, line.Commission, line.Payable, line.TotalWorkHours);
								foreach (var l in techLines)
									_lines.Add(l);
							}
						}
					}
				}
				//Footer
				_lines.Add($"{PrinozoPrintCode.centerAlign}\nPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add($"\n\n\n");
				_lines.Add($"{PrinozoPrintCode.autoCut}");

				PosxPrint(_lines);
			}
			catch (Exception ex)
			{
				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a sales report for a date range. With printFullReport it lists every order and
		/// its item rows; then comes a sales-by-day table with cash back notes, and totals summed
		/// from DaySaleReports. With no days the table is skipped and every total prints $0.00.
		/// </summary>
		public static async Task PrintSaleOrderReport(string ipAddress, SaleReportDto SaleReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");

				_lines.Add("SALES REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);


				//Sales Details
				if (printFullReport)
				{
					foreach (var line in SaleReport.SaleOrders)
					{
						// A Status starting with "Cancelled" (case-sensitive) adds a marker, and
						// the order's total still prints.
						if (line.Status.StartsWith("Cancelled"))
							_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.OrderDate:d} #{line.OrderNumber} {line.GrandTotal:c} (Cancelled){PrinozoPrintCode.doubleStrikeModeOff}");
						else
							_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.OrderDate:d} #{line.OrderNumber} {line.GrandTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
						foreach (var item in line.SaleOrderItems)
						{
							// Item rows use Name rather than NameNotes and go through the same
							// 34/8 column layout as the receipts.
							var lineItems = CreateItemLines(item.Quantity, item.Name, item.UnitPrice, item.Tip, item.Discount);
							foreach (var li in lineItems)
								_lines.Add(li);
						}
					}
				}
				if (SaleReport.DaySaleReports.Any())
				{
					_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES BY DAY" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
					_lines.Add("Date" + new string(' ', 9) + "Sales" + new string(' ', 4) + "Tips" + new string(' ', 5) + "Tax" + new string(' ', 3) + "Total");
					foreach (var line in SaleReport.DaySaleReports)
					{
						var lineItems = CreateDateReportLines(line.Date.ToString("d"), line.Subtotal, line.Tip, line.SaleTax, line.Grandtotal);
						foreach (var li in lineItems)
							_lines.Add(li);
						if (line.Cashback > 0)
							_lines.Add($"   ** Cashback: {line.Cashback:c}");
					}
				}
				// These totals come from the day rows, not from the orders listed above.
				_lines.Add($"Sales (before tax): {SaleReport.DaySaleReports.Sum(x => x.Subtotal):c}");
				_lines.Add($"SalesTax: {SaleReport.DaySaleReports.Sum(x => x.SaleTax):c}");
				_lines.Add($"Tips: {SaleReport.DaySaleReports.Sum(x => x.Tip):c}");
				_lines.Add($"Cash back: {SaleReport.DaySaleReports.Sum(x => x.Cashback):c}");
				_lines.Add($"Discount: {SaleReport.DaySaleReports.Sum(x => x.DiscountValue):c}" + "\n");
				_lines.Add($"Total: {SaleReport.DaySaleReports.Sum(x => x.Grandtotal):c}" + "\n");
				_lines.Add($"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add($"\n\n\n");
				_lines.Add($"{PrinozoPrintCode.autoCut}");

				await PrintAsync(ipAddress, _lines);

			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintSaleOrderReport with identical lines.
		/// </summary>
		public static void PosxPrintSaleOrderReport(SaleReportDto SaleReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");

				_lines.Add("SALES REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);


				//Sales Details
				if (printFullReport)
				{
					foreach (var line in SaleReport.SaleOrders)
					{
						if (line.Status.StartsWith("Cancelled"))
							_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.OrderDate:d} #{line.OrderNumber} {line.GrandTotal:c} (Cancelled){PrinozoPrintCode.doubleStrikeModeOff}");
						else
							_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.OrderDate:d} #{line.OrderNumber} {line.GrandTotal:c}{PrinozoPrintCode.doubleStrikeModeOff}");
						foreach (var item in line.SaleOrderItems)
						{
							var lineItems = CreateItemLines(item.Quantity, item.Name, item.UnitPrice, item.Tip, item.Discount);
							foreach (var li in lineItems)
								_lines.Add(li);
						}
					}
				}
				if (SaleReport.DaySaleReports.Any())
				{
					_lines.Add(PrinozoPrintCode.doubleStrikeModeOn + "SALES BY DAY" + PrinozoPrintCode.doubleStrikeModeOff + "\n");
					_lines.Add("Date" + new string(' ', 9) + "Sales" + new string(' ', 4) + "Tips" + new string(' ', 5) + "Tax" + new string(' ', 3) + "Total");
					foreach (var line in SaleReport.DaySaleReports)
					{
						var lineItems = CreateDateReportLines(line.Date.ToString("d"), line.Subtotal, line.Tip, line.SaleTax, line.Grandtotal);
						foreach (var li in lineItems)
							_lines.Add(li);
						if (line.Cashback > 0)
							_lines.Add($"   ** Cashback: {line.Cashback:c}");
					}
				}
				_lines.Add($"Sales (before tax): {SaleReport.DaySaleReports.Sum(x => x.Subtotal):c}");
				_lines.Add($"SalesTax: {SaleReport.DaySaleReports.Sum(x => x.SaleTax):c}");
				_lines.Add($"Tips: {SaleReport.DaySaleReports.Sum(x => x.Tip):c}");
				_lines.Add($"Cash back: {SaleReport.DaySaleReports.Sum(x => x.Cashback):c}");
				_lines.Add($"Discount: {SaleReport.DaySaleReports.Sum(x => x.DiscountValue):c}" + "\n");
				_lines.Add($"Total: {SaleReport.DaySaleReports.Sum(x => x.Grandtotal):c}" + "\n");
				_lines.Add($"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add($"\n\n\n");
				_lines.Add($"{PrinozoPrintCode.autoCut}");

				PosxPrint(_lines);

			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a report for one payment method. Payments are listed only with printFullReport;
		/// otherwise the slip holds just the header, the date range and the print time. Each
		/// payment gets a bold line with time, invoice and amount, then card, cash, tip, cash back
		/// and PrintData lines when present.
		/// </summary>
		public static async Task PrintPaymentReport(string ipAddress, string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(PaymentMethod.ToUpper() + " PAYMENT REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				if (printFullReport)
				{
					foreach (var line in Payments)
					{
						_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.Time} #{line.InvoiceNo} {line.Amount:c} {PrinozoPrintCode.doubleStrikeModeOff}");
						if (!string.IsNullOrEmpty(line.AuthCode))
							_lines.Add($"Entry: {line.EntryMethod} {line.CardType} Auth:{line.AuthCode} ****{line.AcctNo}");
						// Change is printed without a currency format, so it shows as a plain
						// number.
						if (line.Tender > 0)
							_lines.Add($"Cashier:{line.UserTrace} Tender: {line.Tender:c}  Change: {line.Change}");
						if (line.Gratuity > 0)
							_lines.Add($"Tips: {line.Gratuity:c}");
						if (line.Cashback > 0)
							_lines.Add($"Cash back: {line.Cashback:c}");
						if (!string.IsNullOrEmpty(line.PrintData))
							_lines.Add(line.PrintData ?? "");
						_lines.Add(" ");
					}
				}
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, _lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintPaymentReport. It labels tips as Gratuity and has no cash back line.
		/// </summary>
		public static void PosxPrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(PaymentMethod.ToUpper() + " PAYMENT REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				if (printFullReport)
				{
					foreach (var line in Payments)
					{
						_lines.Add($"{PrinozoPrintCode.doubleStrikeModeOn}{line.Time} #{line.InvoiceNo} {line.Amount:c} {PrinozoPrintCode.doubleStrikeModeOff}");
						if (!string.IsNullOrEmpty(line.AuthCode))
							_lines.Add($"Entry: {line.EntryMethod} {line.CardType} Auth:{line.AuthCode} ****{line.AcctNo}");
						if (line.Tender > 0)
							_lines.Add($"Cashier:{line.UserTrace} Tender: {line.Tender:c}  Change: {line.Change}");
						if (line.Gratuity > 0)
							_lines.Add($"Gratuity: {line.Gratuity:c}");
						if (!string.IsNullOrEmpty(line.PrintData))
							_lines.Add(line.PrintData ?? "");
						_lines.Add(" ");
					}
				}
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(_lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a check-in slip for a provider: the name in upper case, the date, and the
		/// check-in time emphasized. A null ProviderName prints just "'S CHECK IN".
		/// </summary>
		public static async Task PrintProviderSignIn(string ipAddress, string ProviderName, DateTime CheckInTime)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(ProviderName?.ToUpper() + "'S CHECK IN");
				_lines.Add($@"{CheckInTime:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				_lines.Add("CHECK-IN TIME:");
				_lines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + CheckInTime.ToString("MM/dd/yyyy hh:mm tt") + $@"{PrinozoPrintCode.emphasizeModeOFF}");
				_lines.Add("\n");
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, _lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintProviderSignIn.
		/// </summary>
		public static void POSXPrintProviderSignIn(string ProviderName, DateTime CheckInTime)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(ProviderName?.ToUpper() + "'S CHECK IN");
				_lines.Add($@"{CheckInTime:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				_lines.Add("CHECK-IN TIME:");
				_lines.Add($@"{PrinozoPrintCode.emphasizeModeOn}" + CheckInTime.ToString("MM/dd/yyyy hh:mm tt") + $@"{PrinozoPrintCode.emphasizeModeOFF}");
				_lines.Add("\n");
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(_lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a provider's report for a period: completed work sessions, then either item
		/// details (full report) or sales by day, then sales, commission, tips, payable, a split of
		/// payable, hours and cash collected.
		/// </summary>
		public static async Task PrintProviderSignOutReport(string ipAddress, string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(ProviderName?.ToUpper() + "'S REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				_lines.Add("Logs:");
				foreach (var line in ProviderReport.WorkRecords)
				{
					// Sessions whose EndTime is not after 1900-01-01 are left out, so a session
					// without a set end time does not print.
					if (line.EndTime > new DateTime(1900, 1, 1))
					{
						_lines.Add(">>" + line.StartTime.ToString("MM/dd/yyyy hh:mm tt"));
						_lines.Add("<<" + $"{line.EndTime:MM/dd/yyyy hh:mm tt} : {line.WorkingTimeInHours} hrs");
					}
				}
				_lines.Add("\n");
				if (printFullReport)
				{
					_lines.Add(PrinozoPrintCode.underlineModeOn + "Sale Details:" + PrinozoPrintCode.underlineModeOff);
					_lines.Add("Name" + new string(' ', 25) + "Price" + new string(' ', 4) + "Tips");
					foreach (var line in ProviderReport.OrderItems)
					{
						var lineItems = CreateItemReportLines(line.Quantity, line.Name, line.UnitPrice, line.Tip);
						foreach (var li in lineItems)
							_lines.Add(li);
					}
				}
				else
				{
					_lines.Add(PrinozoPrintCode.underlineModeOn + "Sales By Day:" + PrinozoPrintCode.underlineModeOff);
					_lines.Add("Date" + new string(' ', 9) + "Sales" + new string(' ', 4) + "Tips" + new string(' ', 5) + "Tax" + new string(' ', 3) + "Total");
					foreach (var line in ProviderReport.DaySaleReports)
					{
						var date = line.Date;
						var lineItems = CreateDateReportLines(date.ToString("d"), line.Subtotal, line.Tip, line.SaleTax, line.Grandtotal);
						foreach (var li in lineItems)
							_lines.Add(li);
					}
				}
				_lines.Add("\n");
				_lines.Add($"Sales: {ProviderReport.Sales:c} ");
				// The cost lines print only when StandardCost is nonzero, so negative costs print
				// too.
				if (ProviderReport.StandardCost != 0)
				{
					_lines.Add($"Cost deduction: {ProviderReport.StandardCost:c} ");
					_lines.Add($"Net sales: {ProviderReport.Sales - ProviderReport.StandardCost:c} ");
				}
				_lines.Add($"Commission: {ProviderReport.Commission:c} ");
				_lines.Add($"Gratuity/Tips: {ProviderReport.Tips:c} ");
				_lines.Add($"Payable: {ProviderReport.Payable:c}");
				// Split payment shows Commission times TaxableCashPaymentRate, then the rest of
				// Payable. Example: rate 0.40, Commission 500 and Payable 600 print $200.00 /
				// $400.00.
				decimal CashPortion = ProviderReport.TaxableCashPaymentRate * ProviderReport.Commission;
				_lines.Add($"Split payment: {CashPortion:c} / {ProviderReport.Payable - CashPortion:c}");
				_lines.Add($"Working hours: {ProviderReport.TotalWorkHours:N2} hrs");
				_lines.Add($"Cash collected: {ProviderReport.CashCollected:c}" + "\n");
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				await PrintAsync(ipAddress, _lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of the sign-out report, with one difference: with App.NonCommission set, the
		/// sales, cost, net sales and commission lines are left out. Otherwise Net sales prints
		/// even when StandardCost is zero.
		/// </summary>
		public static void PosxPrintProviderReport(string ProviderName, ProviderReportDto ProviderReport, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add(ProviderName?.ToUpper() + "'S REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);
				_lines.Add("Logs:");
				foreach (var line in ProviderReport.WorkRecords)
				{
					if (line.EndTime > new DateTime(1900, 1, 1))
					{
						_lines.Add(">>" + line.StartTime.ToString("MM/dd/yyyy hh:mm tt"));
						_lines.Add("<<" + $"{line.EndTime:MM/dd/yyyy hh:mm tt} : {line.WorkingTimeInHours} hrs");
					}
				}
				_lines.Add("\n");
				if (printFullReport)
				{
					_lines.Add(PrinozoPrintCode.underlineModeOn + "Sale Details:" + PrinozoPrintCode.underlineModeOff);
					_lines.Add("Name" + new string(' ', 25) + "Price" + new string(' ', 4) + "Tips");
					foreach (var line in ProviderReport.OrderItems)
					{
						var lineItems = CreateItemReportLines(line.Quantity, line.Name, line.UnitPrice, line.Tip);
						foreach (var li in lineItems)
							_lines.Add(li);
					}
				}
				else
				{
					_lines.Add(PrinozoPrintCode.underlineModeOn + "Sales By Day:" + PrinozoPrintCode.underlineModeOff);
					_lines.Add("Date" + new string(' ', 9) + "Sales" + new string(' ', 4) + "Tips" + new string(' ', 5) + "Tax" + new string(' ', 3) + "Total");
					foreach (var line in ProviderReport.DaySaleReports)
					{
						var date = line.Date;
						var lineItems = CreateDateReportLines(date.ToString("d"), line.Subtotal, line.Tip, line.SaleTax, line.Grandtotal);
						foreach (var li in lineItems)
							_lines.Add(li);
					}
				}
				_lines.Add("\n");
				if (!App.NonCommission)
				{
					_lines.Add($"Sales: {ProviderReport.Sales:c} ");
					if (ProviderReport.StandardCost != 0)
						_lines.Add($"Cost deduction: {ProviderReport.StandardCost:c} ");
					_lines.Add($"Net sales: {ProviderReport.Sales - ProviderReport.StandardCost:c} ");

					_lines.Add($"Commission: {ProviderReport.Commission:c} ");
				}
				_lines.Add($"Gratuity/Tips: {ProviderReport.Tips:c} ");
				_lines.Add($"Payable: {ProviderReport.Payable:c}");
				decimal CashPortion = ProviderReport.TaxableCashPaymentRate * ProviderReport.Commission;
				_lines.Add($"Split payment: {CashPortion:c} / {ProviderReport.Payable - CashPortion:c}");
				_lines.Add($"Working hours: {ProviderReport.TotalWorkHours:N2} hrs");
				_lines.Add($"Cash collected: {ProviderReport.CashCollected:c}" + "\n");
				_lines.Add($@"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($@"{PrinozoPrintCode.autoCut}");
				PosxPrint(_lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints items sold in a period. With printFullReport each item gets a quantity and name
		/// line, then its value on a right-aligned line. The quantity and value totals always
		/// print, and show 0 and $0.00 for an empty list.
		/// </summary>
		public static async Task PrintItemSoldReport(string ipAddress, List<SaleItemDto> SaleItems, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add("ITEMS SOLD'S REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);

				if (printFullReport)
				{
					foreach (var line in SaleItems)
					{
						// Fractional quantities print as they are, and whole ones go through
						// Math.Truncate, so 3.00 shows 3 and 1.25 shows 1.25.
						if (line.SaleQuantity - Math.Truncate(line.SaleQuantity) > 0)
							_lines.Add($"{PrinozoPrintCode.leftAlign}{PrinozoPrintCode.doubleStrikeModeOn}{line.SaleQuantity}{PrinozoPrintCode.doubleStrikeModeOff} {line.Name} ");
						else
							_lines.Add($"{PrinozoPrintCode.leftAlign}{PrinozoPrintCode.doubleStrikeModeOn}{Math.Truncate(line.SaleQuantity)}{PrinozoPrintCode.doubleStrikeModeOff} {line.Name} ");
						_lines.Add($"{PrinozoPrintCode.rightAlign}{line.SaleValue:c}");//should use left align. rightalign is not successful on Star Micronics
					}
				}
				_lines.Add(PrinozoPrintCode.leftAlign);
				// The quantity total is not truncated, so it keeps the decimals the values carry;
				// for example 3.00 and 2.00 print 5.00.
				_lines.Add($"Total quantity sold: {PrinozoPrintCode.doubleStrikeModeOn}{SaleItems.Sum(x => x.SaleQuantity)}{PrinozoPrintCode.doubleStrikeModeOff}");
				_lines.Add($"Total value sold: {PrinozoPrintCode.doubleStrikeModeOn}{SaleItems.Sum(x => x.SaleValue):c}{PrinozoPrintCode.doubleStrikeModeOff}");
				_lines.Add(" ");
				_lines.Add($"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add(PrinozoPrintCode.autoCut);
				await PrintAsync(ipAddress, _lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// POSX copy of PrintItemSoldReport.
		/// </summary>
		public static void PosxPrintItemSoldReport(List<SaleItemDto> SaleItems, DateTime StartDate, DateTime EndDate, bool printFullReport)
		{
			try
			{
				List<string> _lines = new List<string>();
				_lines.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}{App.BusinessName}");
				if (!string.IsNullOrEmpty(App.BusinessAddress))
					_lines.Add(App.BusinessAddress);
				if (!string.IsNullOrEmpty(App.BusinessCityState))
					_lines.Add(App.BusinessCityState);
				if (!string.IsNullOrEmpty(App.BusinessPhone))
					_lines.Add(App.BusinessPhone + "\n");
				_lines.Add("ITEMS SOLD'S REPORT");
				_lines.Add($@"{StartDate:d} - {EndDate:d}" + "\n");
				_lines.Add(PrinozoPrintCode.leftAlign);

				if (printFullReport)
				{
					foreach (var line in SaleItems)
					{
						if (line.SaleQuantity - Math.Truncate(line.SaleQuantity) > 0)
							_lines.Add($"{PrinozoPrintCode.leftAlign}{PrinozoPrintCode.doubleStrikeModeOn}{line.SaleQuantity}{PrinozoPrintCode.doubleStrikeModeOff} {line.Name} ");
						else
							_lines.Add($"{PrinozoPrintCode.leftAlign}{PrinozoPrintCode.doubleStrikeModeOn}{Math.Truncate(line.SaleQuantity)}{PrinozoPrintCode.doubleStrikeModeOff} {line.Name} ");
						_lines.Add($"{PrinozoPrintCode.rightAlign}{line.SaleValue:c}");//should use left align. rightalign is not successful on Star Micronics
					}
				}
				_lines.Add(PrinozoPrintCode.leftAlign);
				_lines.Add($"Total quantity sold: {PrinozoPrintCode.doubleStrikeModeOn}{SaleItems.Sum(x => x.SaleQuantity)}{PrinozoPrintCode.doubleStrikeModeOff}");
				_lines.Add($"Total value sold: {PrinozoPrintCode.doubleStrikeModeOn}{SaleItems.Sum(x => x.SaleValue):c}{PrinozoPrintCode.doubleStrikeModeOff}");
				_lines.Add(" ");
				_lines.Add($"{PrinozoPrintCode.centerAlign}Printed: {DateTime.Now:MM/dd/yyyy hh:mm tt}");
				_lines.Add("\n\n\n");
				_lines.Add($"{PrinozoPrintCode.autoCut}");
				PosxPrint(_lines);
			}
			catch (Exception ex)
			{

				throw new Exception($@"Printing Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Prints a centered QR code of codeContent, followed by three blank lines and a cut.
		/// </summary>
		public static async Task PrintQRCode(string ipAddress, string codeContent)
		{
			var strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.GetQRCodeString(codeContent)}");
			strList.Add("\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			await PrintAsync(ipAddress, strList);
		}

		/// <summary>
		/// POSX copy of PrintQRCode.
		/// </summary>
		public static void PosxPrintQRCode(string codeContent)
		{
			var strList = new List<string>();
			strList.Add($@"{PrinozoPrintCode.resetPrinter}{PrinozoPrintCode.centerAlign}");
			strList.Add($@"{PrinozoPrintCode.GetQRCodeString(codeContent)}");
			strList.Add("\n\n\n");
			strList.Add($@"{PrinozoPrintCode.autoCut}");
			PosxPrint(strList);
		}

		/// <summary>
		/// Looks up the gift card at GiftCards/{number} and returns its CurrentBalance, or 0 when
		/// the call returns null. The paid receipts use it, so they print $0.00 in that case.
		/// </summary>
		private static async Task<decimal> GetGiftCardBalance(string giftCardNumber)
		{
			var giftCardCaller = new PrinozoApi<GiftCardDto>();
			var _giftCardDto = await giftCardCaller.GetAsync($"GiftCards/{giftCardNumber}");
			if (_giftCardDto != null)
			{
				return _giftCardDto.CurrentBalance;
			}
			return 0;
		}
	}
}
