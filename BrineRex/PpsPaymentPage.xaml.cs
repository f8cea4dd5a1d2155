namespace BrineRex
{
    using System;
    using Helpers;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PpsPaymentPage : ContentPage
    {
        /// <summary>
        /// Loads the hosted payment form with order details in the query string. Free text is
        /// escaped; amount uses the invariant culture's decimal format.
        /// </summary>
        public PpsPaymentPage(decimal amount, string orderNumber, string memo, string clientData)
        {
            InitializeComponent();

            string url = "https://mxmerchant.com/mxcustomer/d/MERCHANT_ID_PLACEHOLDER/v3?";
            url += $"Amt={amount.ToString(System.Globalization.CultureInfo.InvariantCulture)}&Memo={Uri.EscapeDataString(memo ?? "")}&ShowMemo=1&PONumber={Uri.EscapeDataString(orderNumber ?? "")}&ClientData={Uri.EscapeDataString(clientData ?? "")}";
            url += "&showHeader=0&showOrder=0&AllowPartial=0";

            PaymentWebView.Source = url;
        }
    }
}
