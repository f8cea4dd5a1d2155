/*
 * Collects an email address as a user part and a domain part, and posts either an order receipt or
 * a list of text lines to the "EmailService" endpoint. One constructor takes an order number and
 * can pre-fill both parts from a full address; the other takes content lines. The send command is
 * enabled only while both parts are non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProcessEmailViewModel : CartBaseViewModel
    {
        #region Delegates

        /// <summary>
        /// Invoked after every send without a null check, so it must be assigned before the command
        /// runs.
        /// </summary>
        public Action ReturnToPreviousScreen;

        #endregion


        private readonly string _orderNumber;
        private List<string> _content;

        public ProcessEmailViewModel(string orderNumber,string customerEmailAddress = null)
        {
            Title = "SEND EMAIL";
            SendEmailCommand = new Command(OnSendEmail, CanSendEmail);
            _orderNumber = orderNumber;
            if (!string.IsNullOrEmpty(customerEmailAddress))
            {
                var emailComponents = customerEmailAddress.Split('@').ToArray();

                if (emailComponents.Length > 1 && !string.IsNullOrEmpty(emailComponents[0]) && !string.IsNullOrEmpty(emailComponents[1]))
                {
                    EmailUser = emailComponents[0];
                    DomainName = emailComponents[1];
                }
            }
        }

        public ProcessEmailViewModel(List<string> content)
        {
            Title = "Send Email";
            SendEmailCommand = new Command(OnSendEmail, CanSendEmail);
            _content = content;
        }

        #region Commands

        private void OnSendEmail(object obj)
        {
            // An order number takes priority; only without one are the content lines sent, and
            // only if there is at least one.
            if (!string.IsNullOrEmpty(_orderNumber))
            {
                EmailReceiptAsync(_orderNumber);
            }
            else if (_content.Count > 0)
            {
                EmailGenericContentAsync(_content);

            }
            // Runs immediately, because the email methods are async void and are not awaited, so
            // the screen closes before the post finishes.
            ReturnToPreviousScreen.Invoke();
        }


        private bool CanSendEmail(object arg)
        {
            return !string.IsNullOrEmpty(EmailUser) && !string.IsNullOrEmpty(DomainName);
        }

        public Command SendEmailCommand { get; private set; }

        #endregion

        #region Properties

        private string emailUser;

        public string EmailUser
        {
            get { return emailUser; }
            set
            {
                SetProperty(ref emailUser, value);
                // Re-evaluates CanSendEmail so a bound button enables once both parts are filled.
                SendEmailCommand.ChangeCanExecute();
            }
        }

        private string domainName;

        public string DomainName
        {
            get { return domainName; }
            set
            {
                SetProperty(ref domainName, value);
                SendEmailCommand.ChangeCanExecute();

            }
        }

        #endregion


        /// <summary>
        /// Emails the receipt async.
        /// </summary>
        /// <param name="orderNumber">Order number.</param>
        public async void EmailReceiptAsync(string orderNumber)
        {
            EmailDto req = new EmailDto();
            req.OrderNumber = orderNumber;
            req.EmailAddress = EmailUser + "@" + DomainName;
            req.Subject = "Receipt - Order #" + orderNumber + " ";
            req.Body = "Dear customer," + Environment.NewLine;
            PrinozoApi<EmailDto> prinoZo = new PrinozoApi<EmailDto>();
            await prinoZo.PostAsync("EmailService", req);
        }

        /// <summary>
        /// Emails the generic content async.
        /// </summary>
        /// <param name="content">Content.</param>
        public async void EmailGenericContentAsync(List<string> content) 
        {
            EmailDto req = new EmailDto();
            req.EmailAddress = EmailUser + "@" + DomainName;
            // The first line becomes the subject and is also repeated in the body.
            req.Subject = content.FirstOrDefault() ?? "";
            foreach (var str in content)
            {
                // Each line is prefixed with "\n", so the body starts with a newline: ["Hi","A"]
                // gives "\nHi\nA".
                req.Body = req.Body + "\n" + str;
            }
            PrinozoApi<EmailDto> prinoZo = new PrinozoApi<EmailDto>();
            await prinoZo.PostAsync("EmailService", req);
        }
    }
}
