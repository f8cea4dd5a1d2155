/*
 * Shows a tip-adjustment screen for either a report payment or a payment with an optional sale
 * order, and connects the view model's DisplayNotification and CloseWindow callbacks to alerts and
 * navigation. When the view model reports a result, restaurant businesses only get a confirmation.
 * For the payment constructor, standalone businesses also get only a confirmation. Other
 * businesses are asked whether to allocate the tip. Choosing "ALLOWCATE TIPS" loads the sale order
 * from the cloud and opens TipAllocationPage. Any other outcome leaves the page through PopAsync,
 * whose target depends on the comeFrom tag stored at construction.
 */
using System;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdjustTipsPage
    {
        /// <summary>
        /// Read by PopAsync when a callback fires, so each constructor sets it before wiring the
        /// callbacks.
        /// </summary>
        string _comeFrom { get; set; }
        public AdjustTipsPage(ReportPaymentDto reportPayment, string comeFrom = "")
        {
            _comeFrom = comeFrom;
            var vm = new AdjustTipsViewModel(reportPayment);
            // Handlers are only attached when the view model has none, so a callback it already
            // set is kept.
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = new Action<string>(async (s) =>
                {

                    var allowcate = false;

                    #region restaurant branch

                    // The check ignores case and matches substrings, so a type such as "Restaurant
                    // Bar" gets the single-button alert and skips allocation.
                    if (App.BusinessType.ToUpper().Contains("RESTAURANT"))
                    {
                        await DisplayAlert("Adjust Tips", s, "OK");
                    }
                    else
                    {
                        // The two-button alert returns true for "ALLOWCATE TIPS" and false for
                        // "Done", which leads to PopAsync.
                        allowcate = await DisplayAlert("Adjust Tips", s + ". Allowcate tip money? ", "ALLOWCATE TIPS", "Done");
                    }

                    #endregion

                    if (allowcate)
                    {
                        var i = await new PrinozoApi<SaleOrderDto>().GetAsync($"saleorders/{vm._paymentDto.OrderId}");

                        // A null order is treated as a lost cloud connection: the user is told,
                        // then the page is left.
                        if (i != null)
                        {
                            await Navigation.PushAsync(new TipAllocationPage(i, true));
                        }
                        else
                        {
                            await DisplayAlert("Cloud connection interrupted", "Connection to cloud server was interrupted. Please try again later", "Close");
                            await PopAsync();
                        }
                    }
                    else
                    {
                        await PopAsync();

                    }

                });
            }
            // CloseWindow always returns to the root page, whatever comeFrom holds.
            if (vm.CloseWindow == null)
            {
                vm.CloseWindow = new Action(async () =>
                {
                    await Navigation.PopToRootAsync();
                });
            }
            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this view model.
            BindingContext = vm;
            InitializeComponent();
            // Called after InitializeComponent because tipEntryBox exists only once the XAML has
            // loaded.
            tipEntryBox.Focus();
        }

        public AdjustTipsPage(PaymentDto payment, SaleOrderDto order = null , string comeFrom="" )
        {
            _comeFrom = comeFrom;
            var vm = new AdjustTipsViewModel(payment, order);
            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = new Action<string>(async (s) =>
                {

                    bool allowcate ;
                    // Here, "STANDALONE" businesses also get only a confirmation, unlike in the
                    // report-payment constructor.
                    if (App.BusinessType.ToUpper().Contains("RESTAURANT") || App.BusinessType.ToUpper().Contains("STANDALONE"))
                    {
                        allowcate = false;
                        await DisplayAlert("Adjust Tips", s, "OK");
                    }
                    else
                    {
                        allowcate = await DisplayAlert("Adjust Tips", s + ". Allowcate tip money? ", "ALLOWCATE TIPS", "Done");
                    }
                    if (allowcate)
                    {
                        SaleOrderDto saleOrder = null;                    
                        // If GetAsync throws, saleOrder stays null, so failures follow the same
                        // interrupted-connection path as a null result.
                        try
                        {
                            saleOrder = await new PrinozoApi<SaleOrderDto>().GetAsync($"saleorders/{vm._paymentDto.OrderId}");


                        }
                        catch(Exception ex)
                        {
                            var msg = ex.Message;
                        }
                        if (saleOrder != null)
                        {
                            await Navigation.PushAsync(new TipAllocationPage(saleOrder, true));
                        }
                        else
                        {
                            await DisplayAlert("Cloud connection interrupted", "Connection to cloud server was interrupted. Please try again later", "Close");
                            await PopAsync();
                        }

                    }
                    else
                    {
                        await PopAsync();
                    }
                });
            }
            if (vm.CloseWindow == null)
            {
                vm.CloseWindow = new Action(async () =>
                {
                    await Navigation.PopToRootAsync();

                });
            }
            BindingContext = vm;
            InitializeComponent();
            tipEntryBox.Focus();
        }

        /// <summary>
        /// With comeFrom containing "PAYMENTPAGE" in any case, for example "PaymentPage", it
        /// returns to the root. Otherwise it pops only this page, with animation. An empty
        /// navigation stack does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task PopAsync()
        {
            // get out by check the flg
            if (!string.IsNullOrEmpty(_comeFrom) && _comeFrom.ToUpper().Contains("PAYMENTPAGE"))
            {
                if (Navigation.NavigationStack.Count > 0)
                {
                    await Navigation.PopToRootAsync();
                }
            }
            else if (Navigation.NavigationStack.Count > 0)
            {
                await Navigation.PopAsync(true);
            }
        }

        private void CloseBtn_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before navigation finishes.
            Navigation.PopToRootAsync();
        }
    }
}
