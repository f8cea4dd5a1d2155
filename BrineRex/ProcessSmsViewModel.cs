/*
 * Lets the user send an order receipt by SMS to the customer's phone. The send command is enabled
 * only when the phone number has at least 10 characters, and it is re-checked each time
 * CustomerPhone is set. On send, it starts the cloud path, the device path, or both, depending on
 * the App flags, and then calls ReturnToPreviousScreen without awaiting either send.
 */
using System;
using System.Collections.Generic;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProcessSmsViewModel : BaseViewModel
    {
        public Action ReturnToPreviousScreen;
        private IDeviceInfo deviceInfo;
        private readonly SaleOrderDto _order;
        private string customerPhone;

        public ProcessSmsViewModel(SaleOrderDto order, string customerPhoneNumber)
        {
            Title = "SEND SMS";
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // The command must exist before CustomerPhone is assigned, because the setter calls
            // SendSmsCommand.ChangeCanExecute and would hit a null command otherwise.
            SendSmsCommand = new Command(OnSendSms, CanSendSms);
            CustomerPhone = customerPhoneNumber;
            _order = order;
        }

        private void OnSendSms(object obj)
        {
            if (App.UseCloudSms)
            {
                SendCloudSmsReceiptAsync(_order.OrderNumber);
            }
            if (App.UsePhoneSms)
            {
                SendPhoneSmsReceiptAsync(_order);
            }

            // The async void sends are not awaited, so the screen closes while they may still be
            // running.
            ReturnToPreviousScreen();
        }

        private bool CanSendSms(object arg)
        {
            return !string.IsNullOrEmpty(CustomerPhone) && CustomerPhone.Length >= 10;
        }

        public Command SendSmsCommand { get; private set; }

        public string CustomerPhone
        {
            get { return customerPhone; }
            set
            {
                SetProperty(ref customerPhone, value);
                SendSmsCommand.ChangeCanExecute();
            }
        }

        public async void SendCloudSmsReceiptAsync(string orderNumber)
        {
            IsBusy = true;
            // Strips parentheses, spaces and hyphens from the number, so "(555) 123-4567" is sent
            // as "5551234567".
            var smsDto = new SmsMessageDto 
            {
                ToPhone = CustomerPhone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-",""),
                MessageBody = $"{App.BusinessName}\n* {App.PromoMessage}",
            };

            var postApi = new BrineRex.Helpers.PrinozoApi<SmsMessageDto>();
            var results = await postApi.PostAsync($@"SmsService?orderNumber={orderNumber}", smsDto);

            IsBusy = false;

            deviceInfo.LongToast(results);
        }

        public async void SendPhoneSmsReceiptAsync(SaleOrderDto order )
        {
            IsBusy = true;
            await EssentialHelpers.SendMessageAsync(new List<string>{ CustomerPhone }, $"Order #{order.OrderNumber},\nThank you");
            IsBusy = false;
        }
    }
}
