/*
 * Builds a customer report page around a CustomerReportViewModel and wires the view model's
 * navigation callbacks to push either a sale item list or an SMS page. The view model becomes the
 * binding context before the XAML is loaded. A prompt then offers a data update. The Send SMS
 * toolbar item sends the current customer list, or shows an alert when that list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;
using Xamarin.Forms.Internals;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerReportPage : ContentPage
	{
		CustomerReportViewModel vm;
		public CustomerReportPage ()
		{
			vm = new CustomerReportViewModel ();
			ToolbarItems.Add (new ToolbarItem ("Send SMS", null, () => {
				OpenSms();
			}, ToolbarItemOrder.Primary));


			// Each callback is assigned only while it is null, so a handler already set on the
			// view model is kept.
			if (vm.GoToSaleItemReport == null) {
				vm.GoToSaleItemReport = new Action (async () => {
					CustomerDto customer = vm.SelectedCustomer;
					// Without a selected customer the tap does nothing; otherwise only its Id goes
					// to the sale item page.
					if (customer != null) {
						await Navigation.PushAsync (new SaleItemListPage(vm.SelectedCustomer.Id));
					} 
				});
			}


			if (vm.GoToMessageSMS == null) {
				vm.GoToMessageSMS = new Action<List<CustomerDto>> (async (customerList) => {
					await Navigation.PushAsync(new SendSMSPage(customerList));
				});
			}


			BindingContext = vm;

			RunUpdate ();



			InitializeComponent();
		}

		async void OpenSms()
		{
			if (vm.Customers != null) {
				// ToList copies the customers so the SMS page gets a fixed list; when Customers is
				// null, nothing happens and no alert appears.
				List<CustomerDto> currentCustomerList = vm.Customers.ToList ();
				if (currentCustomerList.Any ()) {
					await Navigation.PushAsync(new SendSMSPage(currentCustomerList));
				} else {
					await DisplayAlert ("Download customers before sending text messages", "", "OK");
				}
			}
		}

		protected async void RunUpdate(){
			// UpdateCustomerData runs only when the user answers YES.
			if (await DisplayAlert ("Run data indexing?", "Run an update to get customer reports indexed up to date", "YES", "NO")) {
				vm.UpdateCustomerData ();
			}
		}

		protected override void OnAppearing(){
			base.OnAppearing ();
		}

		void ListView_ItemTapped (object sender, ItemTappedEventArgs e)
		{

		}
	}
}
