/*
 * Shows an embedded portal calendar in a web view and passes the app token to it on request. The
 * constructor builds the portal URL from App.ServerURL, with the calendar route and its query
 * packed as an escaped Base64 value. Navigating keeps the host of each page allowed to load in
 * _currentHost. A getauth request is cancelled and answered with the token only while that host is
 * the portal host. Each appearance may push the passcode page, and it reloads the web page's
 * current route.
 */
using BrineRex.Interfaces;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalonAppointmentWebViewPage : ContentPage
    {
        private string _portalHost;
        private string _currentHost;

        public SalonAppointmentWebViewPage()
        {
            InitializeComponent();

            AppointmentWebView.Navigating += AppointmentWebView_Navigating;

            string[] tmp = App.ServerURL.Split('/').ToArray();
            var hostName = tmp[2];
            var path = string.Empty;
            if(tmp.Length > 3 && tmp[3] != null)
                path = "/" + tmp[3];

            var userName = App.TerminalUser != null ? App.TerminalUser.UserName : string.Empty;

            string protocol = "https://";
            var url = Uri.EscapeDataString(Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes("/boltOn/prinozoCalendar/calendar?apiUrl=" + 
                App.ServerURL + "&storeid=" + App.StoreId + "&deviceId=" + 
                App.DeviceId + "&user=" + userName)));

            if (hostName.Contains("192.168") || hostName.Contains("10.1"))
            {
                protocol = "http://";
                path = string.Empty;
            }
            
            var webUrl = protocol + hostName + path + "/portal/embeddedview.htm?originalUrl=" + url;

            //detecting Alpha/Beta based on Username
            if (App.TerminalUser != null && !string.IsNullOrEmpty(App.TerminalUser.UserName))
            {
                if (App.TerminalUser.UserName.ToLower().Contains("alpha"))
                    webUrl = protocol + "portal.devserver.example/alpha/embeddedview.htm?originalUrl=" + url;
                // Both checks run, so a user name containing both alpha and beta ends on the beta
                // URL.
                if (App.TerminalUser.UserName.ToLower().Contains("beta"))
                    webUrl = protocol + "portal.devserver.example/embeddedview.htm?originalUrl=" + url;
            }

            // GetHost gives null for a URL that does not parse as absolute, and the IsNullOrEmpty
            // test in the Navigating handler then withholds the token.
            _portalHost = GetHost(webUrl);
            _currentHost = _portalHost;

            AppointmentWebView.Source = webUrl;
        }

        private static string GetHost(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : null;
        }

        private void AppointmentWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var scope = string.Empty;
            var subscope = string.Empty;
            var sub2scope = string.Empty;
            var targetHost = GetHost(e.Url);
            try
            {
                string[] tmp = e.Url.Split('/').ToArray();

                scope = tmp[2];
                subscope = tmp[3];
                
                if (tmp.Length >= 5)
                    sub2scope = tmp[4];

                if (scope.ToLower() == "getauth")
                {
                    e.Cancel = true;
                    // The token is sent only while the page currently loaded is on the portal
                    // host, compared case-insensitively.
                    if (!string.IsNullOrEmpty(_currentHost) &&
                        string.Equals(_currentHost, _portalHost, StringComparison.OrdinalIgnoreCase))
                        AppointmentWebView.Eval("callfunc('setAuth','" + App.Token + "')");
                    
                }
            }
            catch (Exception ex)
            {
                DependencyService
                    .Get<IDeviceInfo>()
                    .ShortToast("Couldn't get expected information. Please try again." + Environment.NewLine + ex.Message);
            }

            // Cancelled requests leave _currentHost unchanged, so a getauth request does not
            // replace the host of the loaded page.
            if (!e.Cancel)
                _currentHost = targetHost;
        }

        private async void GetAuthenticated()
        {
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase) && !App.TerminalAuthenticated)
                await this.Navigation.PushModalAsync(new PassCodePage(), true);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            GetAuthenticated();
            
            await AppointmentWebView.EvaluateJavaScriptAsync("CURRENT_DISCOVERED_SCOPE.reloadCurrentRoute()");
        }
    }
}
