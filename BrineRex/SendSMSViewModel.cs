/*
 * Composes one SMS text and sends it to a list of customers through the cloud SMS service, the
 * phone's own messaging, or both, depending on App.UseCloudSms and App.UsePhoneSms. SendSMSCommand
 * is enabled only when there is message text and at least one customer, and it runs the chosen
 * channels in turn. The server path closes the page through GoBackToPreviousPage, which the
 * hosting page supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BrineRex.DtoModels;
using BrineRex.Helpers;
using Xamarin.Forms;
using BrineRex.Interfaces;
using Xamarin.Essentials;

namespace BrineRex
{
    public class SendSMSViewModel : BaseViewModel
    {
        IDeviceInfo deviceInfo;
        public Action GoBackToPreviousPage;

        public SendSMSViewModel(List<CustomerDto> customers)
        {
            Title = "SEND SMS";
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            _customer = customers;

            SendSMSCommand = new Command<string>(async (content) => {
                await OnSendSMS(content);
            }, CanSendSms);
        }

        /// <summary>
        /// An empty or null MessageText, or an empty customer list, disables sending.
        /// </summary>
        bool CanSendSms(string arg)
        {
            if (string.IsNullOrEmpty(MessageText) || !_customer.Any())
                return false;
            else
                return true;
        }

        List<CustomerDto> _customer;

        string messageText;
        public string MessageText
        {
            get { return messageText; }
            set { SetProperty(ref messageText, value); }
        }

        public Command<string> SendSMSCommand { get; private set; }

        /// <summary>
        /// The two flags are independent: with both set, the server send finishes before the
        /// carrier send starts; with neither set, nothing is sent.
        /// </summary>
        async Task OnSendSMS(string content)
        {
            if (App.UseCloudSms)
            {
                await SendSmsViaServerAsync(content);
            }

            if (App.UsePhoneSms)
            {
                await SendSmsViaCarrierAsync(content);
            }
        }

        /// <summary>
        /// Builds the body from MessageText rather than the command parameter; for FirstName Ann it
        /// is "Dear Ann," then a newline, the text, a blank line and the business name.
        /// </summary>
        async Task SendSmsViaServerAsync(string content)
        {
            List<SmsMessageDto> smsList = new List<SmsMessageDto>();

            foreach (var cust in _customer)
            {
                // Only customers who have a phone and opted in through ReceiveCoupon get the
                // server message.
                if (!string.IsNullOrEmpty(cust.Phone) && cust.ReceiveCoupon)
                {
                    smsList.Add(
                        new SmsMessageDto()
                        {
                            ToPhone = cust.Phone,
                            MessageBody = $"Dear {cust.FirstName},\n" + MessageText + "\n\n" + App.BusinessName + "\n"
                        });
                }
            }

            var api = new PrinozoApi<List<SmsMessageDto>>();
            try
            {
                IsBusy = true;
                var result = await api.PostAsync("SmsService", smsList);
                // Colons are stripped from the server reply before it is toasted, and the page is
                // popped one second later.
                deviceInfo.ShortToast(result.Replace(":", ""));
                await Task.Delay(1000);
                IsBusy = false;
                GoBackToPreviousPage();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                deviceInfo.LongToast("Sending SMS error: " + ex.Message);
            }
        }

        async Task SendSmsViaCarrierAsync(string content)
        {
            List<string> receivePhones = new List<string>();

            foreach (var cust in _customer)
            {
                // The carrier path ignores ReceiveCoupon and only requires a phone string of at
                // least 9 characters.
                if (!string.IsNullOrEmpty(cust.Phone) && cust.Phone.Length >= 9) // at least need 9 digits
                {
                    receivePhones.Add(cust.Phone);
                }
            }

            string result = await BrineRex.Helpers.EssentialHelpers.SendMessageAsync(receivePhones, content);
            // Any helper result other than "OK" is shown together with the returned text.
            if (result != "OK")
                deviceInfo.LongToast("Something went wrong: " + result);
        }

    }
}
