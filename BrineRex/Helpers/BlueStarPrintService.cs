/*
 * Builds printer command bytes for unpaid and paid sale receipts and for opening a cash drawer,
 * then sends them to a printer found by Bluetooth search. Each public method follows the same
 * path: it builds the command bytes, searches with the "BT:" port prefix, and takes the port name
 * of the first printer found. It then sends the commands using the MPOP model's port settings and
 * a 10000 ms timeout, and SendCommandsAction is called with the result. The constructor builds a
 * table from connection-type labels to port prefixes, and it adds the Bluetooth Low Energy entry
 * only on iOS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Peripherals;
using StarIoWrapper;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
	public class BlueStarPrintService
	{
		/// <summary>
		/// Keys are connection labels and values are port-name prefixes used for printer search;
		/// "All" maps to an empty prefix.
		/// </summary>
		private Dictionary<string,string> targetDictionary;

		public BlueStarPrintService()
		{
			if(Device.RuntimePlatform == "iOS")
			{
				targetDictionary = new Dictionary<string, string>()
				{
					{"LAN", "TCP:"},
					{"Bluetooth", "BT:"},
					{"Bluetooth Low Energy", "BLE:"},
					{"USB", "USB:"},
					{"All",""}
				};
			}
			else
			{
				targetDictionary = new Dictionary<string, string>()
				{
					{"LAN", "TCP:"},
					{"Bluetooth", "BT:"},
					{"USB", "USB:"},
					{"All",""}
				};
			}
		}

		public async Task PrintSaleOrderAsync(SaleOrderDto saleOrderDto, string receiptTitle, LanguageIndex language, PaperSizeIndex paperSize, PaymentDto payment = null)
		{
			var modelIndex = ModelIndex.MPOP;
			string portName = "BT:";

			LocalizeReceipts localizeReceipts;

			if(payment != null)
			{
				localizeReceipts =  new LocalizeReceipts(saleOrderDto, receiptTitle, LanguageIndex.English, PaperSizeIndex.TwoInch,payment);
			}
			else
			{
				localizeReceipts =  new LocalizeReceipts(saleOrderDto, receiptTitle, LanguageIndex.English, PaperSizeIndex.TwoInch, null);
			}

			byte[] commands = PrinterFunctions.CreateUnpaidTextReceiptData(StarIoExtEmulation.StarPRNT, localizeReceipts, true);
			string portName2 = (await Communication.SearchPrinterAsync(portName)).FirstOrDefault().PortName;	
			Communication.SendCommands(commands, portName2, ModelCapability.PortSettingsAtModelIndex(modelIndex), 10000, SendCommandsAction); //10000mSec for timeout.
		}

		public async Task PrintCashReceiptAsync(SaleOrderDto saleOrderDto, string receiptTitle, PaymentDto payment, LanguageIndex language, PaperSizeIndex paperSize)
		{
			var modelIndex = ModelIndex.MPOP;
			string portName = "BT:";

			var localizeReceipts =  new LocalizeReceipts(saleOrderDto, receiptTitle, LanguageIndex.English, PaperSizeIndex.TwoInch, payment);

			byte[] commands = PrinterFunctions.CreatePaidTextReceiptData(StarIoExtEmulation.StarPRNT, localizeReceipts, true);
			string portName2 = (await Communication.SearchPrinterAsync(portName)).FirstOrDefault().PortName;	
			Communication.SendCommands(commands, portName2, ModelCapability.PortSettingsAtModelIndex(modelIndex), 10000, SendCommandsAction); //10000mSec for timeout.
		}


		/// <summary>
		/// Unlike the receipt methods, this takes its emulation from Configuration, and it sends
		/// nothing when the search finds no printer.
		/// </summary>
		public async void OpenCashDrawer()
		{
			var modelIndex = ModelIndex.MPOP;
			var emulation = Configuration.Emulation;
			string portName = "BT:";
			byte[] commands = CashDrawerFunctions.CreateData(emulation, PeripheralChannel.No1);
			string portName2 = (await Communication.SearchPrinterAsync(portName)).FirstOrDefault()?.PortName;
			if(portName2 == null)
			{
				return;
			}
			Communication.SendCommands(commands, portName2, ModelCapability.PortSettingsAtModelIndex(modelIndex), 10000, SendCommandsAction); //10000mSec for timeout.
		}

		/// <summary>
		/// Completion callback given to SendCommands; it queues an action on the UI thread through
		/// BeginInvokeOnMainThread.
		/// </summary>
		void SendCommandsAction(Result result)
        {
            Device.BeginInvokeOnMainThread(
                () =>
                {
                });
        }
	}
}
