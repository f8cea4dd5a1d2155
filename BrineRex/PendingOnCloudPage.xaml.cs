/*
 * Code-behind for a page that shows pending orders and lets staff view, check out or cancel one,
 * or find one by barcode. The constructor plugs page-level dialogs, navigation and the scanner
 * into the view model's delegate properties before it sets the binding context and builds the
 * XAML. POS-mode terminals get toolbar items for tip adjustment and logout. Each time the page
 * appears, it checks authentication and then lets the view model reload.
 */
using System;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingOnCloudPage
    {
	    /// <summary>
	    /// Used only to show a toast when OnAppearing fails.
	    /// </summary>
	    IDeviceInfo deviceInfo;
		PendingOnCloudViewModel vm;
		public PendingOnCloudPage()
		{
			deviceInfo = DependencyService.Get<IDeviceInfo>();

			// The prefix test ignores case, so "pos" or "Pos" also enables the toolbar items.
			if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase))
			{
				this.ToolbarItems.Add(new ToolbarItem("Adj Tips ", null, async () =>
				{
					await AdjustTips();

				}, ToolbarItemOrder.Secondary, 0));
				this.ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout, ToolbarItemOrder.Secondary, 0));
			}

			vm = new PendingOnCloudViewModel();

	
			// Each delegate is assigned only if it is still null, so a handler that is already set
			// is kept.
			if (vm.DisplayCheckoutConfirm == null)
			{
				// Called with the tapped order in vm.SelectedSaleOrder. The switch is
				// case-sensitive, so the sheet's "Cancel" button or a dismissal falls through to
				// default and does nothing.
				vm.DisplayCheckoutConfirm = async (s) =>
				{

					string action = string.Empty;

					if (App.TerminalUser.IsController)
					{
						action = await DisplayActionSheet("Please select ", "Cancel", null, "VIEW", "CHECKOUT", "CANCEL");
					}
					else
					{
						action = await DisplayActionSheet("Please select ", "Cancel", null, "VIEW", "CHECKOUT", "CANCEL");
					}

					// The global sale order is replaced with an empty one whichever option is
					// chosen, including Cancel.
					App.SaleOrder = new SaleOrderDto();

					IsBusy = true;

					switch (action)
					{
						case "VIEW":
							// Example: notes "No ice" and item quantity 2.5 "Burger" give "Notes:
							// No ice\n\n2x Burger\n"; the cast truncates the quantity.
							String details = "";

							if (!string.IsNullOrEmpty(vm.SelectedSaleOrder.Notes))
							{
								details += $"Notes: {vm.SelectedSaleOrder.Notes}" + "\n\n";
							}				
					
							foreach (var item in vm.SelectedSaleOrder.SaleOrderItems)
							{
								details += $"{(int)item.Quantity}x {item.NameNotes}" + "\n";
							}

							// The prompt only displays the details; its input is ignored.
							await DisplayPromptAsync($"#{vm.SelectedSaleOrder.ShortOrderNumber} {vm.SelectedSaleOrder.TableName}", details, "OK", "");
							break;
						case "PRINT":
							if (App.UsePOSX)
							{
								PrinozoPrintService.PosxPrintUnpaidReceipt(vm.SelectedSaleOrder);

							}
							else if (!string.IsNullOrEmpty(App.ReceiptPrinterIpAddress))
							{
								await PrinozoPrintService.PrintUnpaidReceiptAsync(App.ReceiptPrinterIpAddress, vm.SelectedSaleOrder);

								await WebOrderService.SendToKitchenPrinter($"{App.ReceiptPrinterIpAddress}", vm.SelectedSaleOrder, vm.SelectedSaleOrder.SaleOrderItems);
							}
							// PAX terminals also print through the POSLink path and send the order
							// to the kitchen printer if one is configured.
							if (App.TerminalType == PaymentTerminalType.Pax_A_Series ||
								App.TerminalType == PaymentTerminalType.Pax_A_Series_EX ||
								App.TerminalType == PaymentTerminalType.Pax_E_Series)
							{
								PrinozoPrintService.PrintPoslinkCustomerReceipt(vm.SelectedSaleOrder);
								if (!string.IsNullOrEmpty(App.KitchenPrinterIpAddress))
								{
									await WebOrderService.SendToKitchenPrinter($"{App.KitchenPrinterIpAddress}", vm.SelectedSaleOrder, vm.SelectedSaleOrder.SaleOrderItems);
								}
							}

							break;
						case "CHECKOUT":

							await Navigation.PushAsync(new SelectPaymentMethod2Page(vm.SelectedSaleOrder, vm.SelectedSaleOrder.OrderNumber));

							break;
						case "CANCEL":

							// Cancelling needs supervisor rights and an explicit YES before the
							// view model zeroes payments and cancels the order.
							if (App.TerminalUser.IsSupervisor)
							{
								var r = await DisplayAlert("ARE YOU SURE TO CANCEL THIS ORDER?", "All payment will be zero out and order cancelled", "YES, I AM SURE", "NO, ABORT COMMAND");
								if (r)
								{
									await vm.CancelPendingOrder(vm.SelectedSaleOrder.LocalId);
								}
							}
							else
							{
								await DisplayAlert("Unauthorized", "You MUST have supervisor's rights to process this command", "OK");

							}
							break;
						default:
							break;
					}

					IsBusy = false;
				};

			}

			if (vm.DisplayNotification == null)
			{
				vm.DisplayNotification = async (s1, s2) =>
				{
					await DisplayAlert(s1, s2, "OK");
				};
			}

			if (vm.DiplayScanCodePage == null)
			{
				// Pushes a ZXing scanner, using the front camera when configured, and turns the
				// first result into an order search.
				vm.DiplayScanCodePage = async () =>
				{
					ZXing.Mobile.MobileBarcodeScanningOptions options = new ZXing.Mobile.MobileBarcodeScanningOptions();

					if (App.UseFrontCamera)
					{
						options.UseFrontCameraIfAvailable = true;
					}

					ZXingScannerPage scanPage = new ZXingScannerPage(options);
					scanPage.Title = "PRINOZO® code scanning";
					scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
					scanPage.DefaultOverlayShowFlashButton = true;

					// Scanning is stopped first so that one code triggers only one pop and search.
					scanPage.OnScanResult += (result) =>
					{
						// Stop scanning
						scanPage.IsScanning = false;

						// Pop the page and search with the result
						Device.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.PopAsync();

							await Task.Delay(500);

							vm.SearchTerm = result.Text;

							vm.GetSaleOrder();
						});
					};

					// Navigate to our scanner page
					await Navigation.PushAsync(scanPage);
				};
			}

			// Setting the context before InitializeComponent lets the XAML bindings resolve
			// against vm as soon as they are created.
			BindingContext = vm;

			InitializeComponent();

		}

		async Task TipAllocation()
		{
			await Navigation.PushAsync(new SearchOrder());
		}

		async Task AdjustTips()
		{
			await Navigation.PushAsync(new SearchPayment());
		}
		async void Logout()
		{
			// Clearing the flag makes GetAuthenticated demand the passcode again on the next
			// appearance.
			App.TerminalAuthenticated = false;

					await Navigation.PushModalAsync(new PassCodePage(), true);
		}

		protected override async void OnAppearing()
		{
		try{ 
			// Not awaited, so loading continues while the passcode modal opens.
			GetAuthenticated();

			if (vm == null)
			{
				return;
			}
			// While the view model is busy, both base.OnAppearing and the reload are skipped.
			if (vm.IsBusy)
			{
				return;
			}

				base.OnAppearing();

				await vm.OnAppearing();


			}
			catch (Exception ex)
			{
				// Any exception from the reload is shown as a short toast, not thrown.
				deviceInfo.ShortToast(ex.Message);
			}
		}


		async void GetAuthenticated()
		{
			if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase))
			{
				if (!App.TerminalAuthenticated)
				{
					await Navigation.PushModalAsync(new PassCodePage(), true);
				}
			}
		}

		void OrderNumberEntry_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
		{
			// Runs the same lookup that a scan result triggers.
			vm.GetSaleOrder();
		}
	}
}
