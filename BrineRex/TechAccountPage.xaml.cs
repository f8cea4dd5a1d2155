/*
 * Shows a technician's or server's account report: the constructor builds a view model for the
 * given provider and supplies it with UI callbacks for picking an action, showing alerts and
 * choosing a payment to add a tip to. These callbacks turn the view model's requests into action
 * sheets, alerts and pushes of ticket, tip allocation or tip adjustment pages. The report is
 * loaded each time the page appears.
 */
using BrineRex.DtoModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TechAccountPage : ContentPage
    {
        /// <summary>
        /// Shared by the constructor, which sets up its callbacks, and OnAppearing, which loads the
        /// report through it.
        /// </summary>
        private TechAccountViewModel vm;

        public TechAccountPage(ProviderDto provider)
        {
            vm = new TechAccountViewModel(provider);

            // Each callback is assigned only when still null, so a handler the view model already
            // has is kept.
            if (vm.AccessSaleOrderByOrderNumber == null)
            {
                vm.AccessSaleOrderByOrderNumber = async (orderNo) =>
                {
                    var isSelection = await DisplayActionSheet("Please select action", "CANCEL", null, new string[] { "View Ticket", "Custom Tip Allocation" });
                    if (isSelection != null)
                    {
                        SaleOrderDto saleOrder = new SaleOrderDto();
                        // The ticket is fetched before the choice is checked, so both actions use
                        // it; a null ticket pushes no page.
                        saleOrder = await App.prinozoCloudService.GetCloudTicketByOrderNumber(orderNo);
                        switch (isSelection)
                        {
                            case "View Ticket":
                                if (saleOrder != null)
                                    await Navigation.PushAsync(new TicketEditPage(saleOrder));
                                break;
                            case "Custom Tip Allocation":
                                if (saleOrder != null)
                                    await Navigation.PushAsync(new TipAllocationPage(saleOrder, false));
                                break;
                            default:
                                break;
                        }
                    }
                };
            }

            if (vm.DisplayNotification == null)
            {
                vm.DisplayNotification = (s) =>
                {
                    DisplayAlert("Tech/Server Report", s, "Done");
                };
            }

            if (vm.DisplayAddTip == null)
            {
                vm.DisplayAddTip = async (payments, saleOrder) =>
                {
                    // Record numbers become the buttons, and the tapped one is matched back to the
                    // first payment with that RecordNo, so duplicates resolve to the first.
                    var isSelection = await DisplayActionSheet("Please select transaction", "CANCEL", null, payments.Select(x => x.RecordNo).ToArray());
                    if (isSelection != null)
                    {
                        PaymentDto payment = payments.Where(x => x.RecordNo == isSelection).FirstOrDefault();
                        if (payment != null)
                        {
                            await Navigation.PushAsync(new AdjustTipsPage(payment, saleOrder, ""));
                        }
                    }
                };
            }

            // Set our BindingContext to our ViewModel
            BindingContext = vm;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // call the base version
            base.OnAppearing();

            // Runs on every appearance, so the report also reloads when a pushed page is popped.
            await vm.OnLoadReport();
        }
    }
}
