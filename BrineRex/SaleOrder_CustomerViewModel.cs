/*
 * Collects a new customer's first name, last name and email for the phone number passed to the
 * constructor. Submitting copies these onto the shared App.SaleOrder and posts a new customer
 * record to "Customers". It then calls GoBackToSaleOrderPage whatever the response was, since the
 * message is not checked. The submit button requires both names to be non-blank. Email is
 * optional, though its setter still refreshes the button state.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System;
using Xamarin.Forms;

namespace BrineRex
{
    public class SaleOrder_CustomerViewModel : BaseViewModel
    {
        #region newCustomer
        private string _phoneNumber;
        string customerFirstName;
        string customerLastName;
        string customerEmail;
        #endregion
        public SaleOrder_CustomerViewModel(string phoneNumber)
        {
            Title = "NEW CUSTOMER";
            _phoneNumber = phoneNumber;
            // The command must exist before any property setter runs, because each setter calls
            // ChangeCanExecute on it.
            SubmitCustomerCommand = new Command(OnSubmitCustomer, CanSubmitCustomer);
        }
        public Action GoBackToSaleOrderPage;

        private async void OnSubmitCustomer(object obj)
        {
            // The shared order gets the names and email before the post, so they remain on the
            // order even if the post fails.
            App.SaleOrder.CustomerFirstName = CustomerFirstName;
            App.SaleOrder.CustomerLastName = CustomerLastName;
            App.SaleOrder.CustomerEmailAddress = CustomerEmail;
            var customerDTO = new CustomerDto()
            {
                FirstName = CustomerFirstName,
                LastName = CustomerLastName,
                EmailAddress = CustomerEmail,
                JoinedDate = DateTime.Now,
                Phone = _phoneNumber
            };

            PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
            IsBusy = true;
            var messageResult = await api.PostAsync("Customers", customerDTO);
            IsBusy = false;

            GoBackToSaleOrderPage();
        }

        private bool CanSubmitCustomer(object arg)
        {
            // Whitespace-only names count as missing; for example "Ann" with a last name of " "
            // keeps the button disabled.
            return !string.IsNullOrWhiteSpace(CustomerFirstName) &&
                !string.IsNullOrWhiteSpace(CustomerLastName);
        }

        #region Properties

        public Command SubmitCustomerCommand { get; private set; }

        public string CustomerFirstName
        {
            get { return customerFirstName; }
            set
            {
                SetProperty(ref customerFirstName, value);
                SubmitCustomerCommand.ChangeCanExecute();
            }
        }
        public string CustomerLastName
        {
            get { return customerLastName; }
            set
            {
                SetProperty(ref customerLastName, value);
                SubmitCustomerCommand.ChangeCanExecute();
            }
        }
        public string CustomerEmail
        {
            get { return customerEmail; }
            set
            {
                SetProperty(ref customerEmail, value);
                SubmitCustomerCommand.ChangeCanExecute();
            }
        }
        #endregion
    }
}
