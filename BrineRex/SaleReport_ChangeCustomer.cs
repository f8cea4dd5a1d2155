/*
 * Reassigns a loaded sale order to a customer found by phone number. The constructor starts
 * fetching the order into _saleOrder. When the phone entry loses focus, the lookup fetches the
 * customer and waits for the order fetch to finish. It then copies the customer's id, phone, names
 * and email onto the order and asks the user to confirm in an alert showing reward points and the
 * last order's items. Only a confirmation sends the order back with a PUT, and afterwards the page
 * pops.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using BrineRex.Helpers;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleReport_ChangeCustomer : ContentPage
	{
	    private string CustomerName;
        private SaleOrderDto _saleOrder;

        public SaleReport_ChangeCustomer(long saleOrderId)
        {
            // Started before InitializeComponent and not awaited here; GetCustomerAsync awaits
            // this task before writing to _saleOrder, which stays null until the fetch completes.
            GetSaleOrderTask = GetSaleOrder(saleOrderId);

            InitializeComponent();
        }

        private async void CustomerPhone_Unfocused(object sender, FocusEventArgs e)
        {
	        await GetCustomerAsync();
        }

        private async Task GetCustomerAsync()
        {
            if (string.IsNullOrEmpty(CustomerPhoneEntry.Text))
                return;

            var phoneTxt = CustomerPhoneEntry.Text;
            // For example, "(555) 123-4567" becomes "5551234567", which is ten characters and so
            // passes the length check.
            var cleanPhone = phoneTxt.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            // US numbers (minimum is 10 digit)
            if (cleanPhone.Length < 10)
                return;

            var customer = await GetCustomerAsync(cleanPhone.GetDigitOnly());
            
            if (customer != null)
            {
                CustomerName = customer.FullName;
                await GetSaleOrderTask;
                _saleOrder.CustomerId = customer.Id;
                _saleOrder.CustomerPhone = customer.Phone;
                _saleOrder.CustomerFirstName = customer.FirstName;
                _saleOrder.CustomerLastName = customer.LastName;
                _saleOrder.CustomerEmailAddress = customer.EmailAddress;

                var notes = string.Empty;
                foreach (var saleOrderItem in customer.LastSaleOrderItems)
                {
                    notes += " -- " + saleOrderItem.NameNotes + "\n";
                }
	            
                var isOk = await DisplayAlert("Customer: " + customer.FullName,
                    string.Format("Current reward points: {0}\n\nLast order ({1:d}):\n{2}",
                        customer.RewardPoints, customer.LastPurchase, notes), "OK", "CANCEL");
                // Cancel keeps the copied customer fields on the in-memory order but sends nothing
                // to the server.
                if (isOk)
                {
                    await PutSaleOrder(_saleOrder);
                }
            }
            else
            {
	            await DisplayAlert("Customer not found", "Please sign-in first", "OK");
            }

	        // Runs for both found and not-found customers, but the early returns for a blank or
	        // short phone skip it and leave the page open.
	        await Navigation.PopAsync();
        }

        public Task GetSaleOrderTask
        {
            get;
            private set;
        }

        public async Task GetSaleOrder(long id)
        {
            var restService = new PrinozoApi<SaleOrderDto>();

            _saleOrder = await restService.GetAsync(string.Format("saleorders/{0}", id));
        }

        public async Task<CustomerDto> GetCustomerAsync(string phone)
        {
            var restService = new PrinozoApi<CustomerDto>();

            return await restService.GetAsync("customers/" + phone);
        }
        
        public async Task<string> PutSaleOrder(SaleOrderDto saleOrder)
        {
            var restService = new PrinozoApi<SaleOrderDto>();

            return await restService.PutAsync("saleorders", saleOrder);
        }
	}
}
