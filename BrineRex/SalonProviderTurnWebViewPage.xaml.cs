/*
 * Shows an embedded portal provider-turns page in a web view and passes the app token to it on
 * request. The constructor builds the portal URL from App.ServerURL, with the turns route and its
 * query packed as an escaped Base64 value, and records portalHost. Navigated stores the host of
 * each successfully loaded page in currentHost. Navigating cancels the requests it can split and
 * answers getauth ones with the token only when currentHost is the portal host. Each appearance
 * may push the passcode page, and it reloads the web page's current route.
 */
using BrineRex.Interfaces;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalonProviderTurnWebViewPage : ContentPage
    {
        private string portalHost;
        private string currentHost;

        public SalonProviderTurnWebViewPage()
        {
            InitializeComponent();

            ProviderTurnWebView.Navigating += ProviderTurnWebView_Navigating;
            ProviderTurnWebView.Navigated += ProviderTurnWebView_Navigated;

            string[] tmp = App.ServerURL.Split('/').ToArray();
            var hostName = tmp[2];
            var path = string.Empty;
            if(tmp.Length > 3 && tmp[3] != null)
                path = "/" + tmp[3];

            var userName = App.TerminalUser != null ? App.TerminalUser.UserName : string.Empty;

            string protocol = "https://";
            var url = Uri.EscapeDataString(Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes("/boltOn/prinozoProviderTurns/turns?apiUrl=" + 
                App.ServerURL + "&storeid=" + App.StoreId + "&deviceId=" + 
                App.DeviceId + "&user=" + userName)));

            // Hosts containing 192.168 or 10.1 switch to http and lose the path segment taken from
            // tmp[3].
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
                if (App.TerminalUser.UserName.ToLower().Contains("beta"))
                    webUrl = protocol + "portal.devserver.example/embeddedview.htm?originalUrl=" + url;
            }

            // new Uri throws if webUrl is not a valid absolute URI, so construction fails instead
            // of leaving portalHost null.
            portalHost = new Uri(webUrl).Host;
            ProviderTurnWebView.Source = webUrl;
        }

        private void ProviderTurnWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Failed loads and URLs that do not parse set currentHost to null, which withholds the
            // token until a later successful load on the portal host.
            currentHost = e.Result == WebNavigationResult.Success && Uri.TryCreate(e.Url, UriKind.Absolute, out var loaded) ? loaded.Host : null;
        }

        private void ProviderTurnWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var scope = string.Empty;
            var subscope = string.Empty;
            var sub2scope = string.Empty;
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
                    // currentHost is the host of the last successful load, compared
                    // case-insensitively, so the token goes only to a page served from the portal
                    // host.
                    if (currentHost != null && string.Equals(currentHost, portalHost, StringComparison.OrdinalIgnoreCase))
                        ProviderTurnWebView.Eval("callfunc('setAuth','" + App.Token + "')");
                }
                else
                {
                    // Every other URL with at least four slash-separated segments is cancelled
                    // too. Shorter ones throw on tmp[3], show the toast and are not cancelled.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                DependencyService
                    .Get<IDeviceInfo>()
                    .ShortToast("Couldn't get expected information. Please try again." + Environment.NewLine + ex.Message);
            }
        }

        private async void GetAuthenticated()
        {
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase) && !App.TerminalAuthenticated)
                await this.Navigation.PushModalAsync(new PassCodePage(), true);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so the passcode page is pushed modally while the script call below
            // runs. The push happens only for POS terminals not yet authenticated.
            GetAuthenticated();
            
            // Runs on every appearance, so the embedded page refreshes its current route each time
            // the user returns to it.
            await ProviderTurnWebView.EvaluateJavaScriptAsync("CURRENT_DISCOVERED_SCOPE.reloadCurrentRoute()");
        }
    }
}
