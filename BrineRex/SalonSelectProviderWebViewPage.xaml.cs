/*
 * Hosts an embedded web app in a WebView and links it to native features on the device.
 * PageInitializer builds the web app's address from App.ServerURL, a store segment and an encoded
 * inner route, and keeps it in sourceUrl so later pages from the same origin can be recognized.
 * Native code calls JavaScript through Eval. The web app requests native actions by navigating to
 * pseudo-URLs, which the Navigating handler cancels and dispatches by command name. When the app
 * function is POS, toolbar items switch views inside the web app or log out.
 */
namespace BrineRex
{
    using DLToolkit.Forms.Controls;
    using BrineRex.DtoModels;
    using BrineRex.Helpers;
    using BrineRex.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Text;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ZXing.Mobile;
    using ZXing.Net.Mobile.Forms;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalonSelectProviderWebViewPage : ContentPage
    {
        /// <summary>
        /// Host part of App.ServerURL (third '/'-separated segment), including any port.
        /// </summary>
        string domainName;
        /// <summary>
        /// Either "/" plus the fourth segment of App.ServerURL, or empty.
        /// </summary>
        string store;
        /// <summary>
        /// Starts empty, so IsPortalPage returns false until PageInitializer assigns the real
        /// address.
        /// </summary>
        string sourceUrl = string.Empty;
        /// <summary>
        /// Extra query text appended to the inner route; it must be set before PageInitializer
        /// reads it.
        /// </summary>
        string _param;
        /// <summary>
        /// Last URL reported by Navigated; the getauth command checks it before handing out the
        /// token.
        /// </summary>
        string currentPageUrl;

        /// <summary>
        /// After page set-up, sends a check-in message and QR content to the customer display
        /// through VFDService.
        /// </summary>
        public SalonSelectProviderWebViewPage()
        {
            SetWebViewSource();
       
            VFDService.Print("* PRINOZO System *", App.BusinessName ?? ""); // send message to VFD.
            var data = new VFDdata()
            {
                type = "qr",
                title = "Please check-in",
                content = string.Format("{0}\n{1:MM/dd/yyyy}", App.BusinessName, DateTime.Today)
            };
            VFDService.PrintViceLCD(data);
        }

        /// <summary>
        /// Order values become extra query text. For example, "A12" and 7 give
        /// "&amp;orderNumber=A12&amp;orderId=7", appended to the inner route. This constructor
        /// sends nothing to the customer display.
        /// </summary>
        public SalonSelectProviderWebViewPage (string orderNumber, long orderId)
        {
            SetWebViewSource(string.Format("&orderNumber={0}&orderId={1}", orderNumber, orderId));
        }

        /// <summary>
        /// Both constructors go through here. InitializeComponent must run before ProviderWebView
        /// is touched, and the handlers are attached before PageInitializer sets Source, so the
        /// first navigation is observed.
        /// </summary>
        void SetWebViewSource(string param = "")
        {
            _param = param;
            InitializeComponent();
            // Toolbar items are added only when AppFunction starts with "POS", ignoring case.
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase))
            {
                ToolbarItems.Add(new ToolbarItem("Sales", null, SaleView, ToolbarItemOrder.Primary, priority: 0));
                ToolbarItems.Add(new ToolbarItem("Turns", null, TechView, ToolbarItemOrder.Primary, priority: 0));
                // Stations and Scheduler appear only when the screen width is greater than 720.
                if(App.ScreenWidth > 720){
                    ToolbarItems.Add(new ToolbarItem("Stations", null, GoToTableLayoutPage, ToolbarItemOrder.Primary, priority: 0));
                    ToolbarItems.Add(new ToolbarItem("Scheduler", null, GoToSchedulerPage, ToolbarItemOrder.Primary, priority: 0));
                }
                ToolbarItems.Add(new ToolbarItem("Log out ", null, Logout, ToolbarItemOrder.Primary, priority: 0));
            }

            ProviderWebView.Navigating += ProviderWebView_Navigating;
            ProviderWebView.Navigated += ProviderWebView_Navigated;
            PageInitializer();
        }

        /// <summary>
        /// Records every completed URL. On pages from the same origin as sourceUrl, it pushes the
        /// terminal user's profile into the page.
        /// </summary>
        private void ProviderWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            currentPageUrl = e.Url;
            if (IsPortalPage(e.Url))
            {
                // Set set-up profile info
                var methodName = "onAppearing";
                // Serializes the user to JSON with null properties omitted.
                var requestMessage = JsonConvert.SerializeObject(App.TerminalUser, Formatting.None,
                                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                // Serializes the JSON a second time so it arrives as a quoted JavaScript string;
                // the page function receives JSON text, not an object.
                ProviderWebView.Eval("callfunc('" + methodName + "'," + JsonConvert.SerializeObject(requestMessage) + ")");
            }
        }

        private bool IsPortalPage(string url)
        {
            Uri page, portal;
            return Uri.TryCreate(url, UriKind.Absolute, out page)
                && Uri.TryCreate(sourceUrl, UriKind.Absolute, out portal)
                && string.Equals(page.Scheme, portal.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(page.Host, portal.Host, StringComparison.OrdinalIgnoreCase)
                && page.Port == portal.Port;
        }

        private void PageInitializer()
        {
            var urls = App.ServerURL.Split('/').ToArray();
            domainName = urls[2];

            // Check if store name exist with app url
            // app url must contain main domain and store name seperated by '/'.
            if (urls.Length > 3 && urls[3] != null)
            {
                store = "/" + urls[3];
            }
            else
            {
                store = string.Empty;
            }

            string protocol = "https://";

            // The inner route is UTF-8 encoded, converted to Base64 and then percent-escaped,
            // because Base64 can contain '+', '/' and '='. A null TerminalUser leaves the user
            // value empty.
            var url64 = Uri.EscapeDataString(System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"/boltOn/prinozoProviderTurns/register?apiUrl={App.ServerURL}&storeid={App.StoreId}&user={App.TerminalUser?.UserName}{_param}&deviceId={App.DeviceId}")));

            // Hosts containing either substring are loaded over plain http and without a store
            // segment.
            if (domainName.Contains("192.168") || domainName.Contains("10.1"))
            {
                protocol = "http://";
                store = string.Empty;
            }

            sourceUrl = $"{protocol}{domainName}{store}/portal/embeddedview.htm?originalUrl={url64}";
            // User names containing these words (case-insensitive) switch to fixed addresses. If a
            // name contains both, the later beta check wins.
            if (App.TerminalUser != null && !string.IsNullOrEmpty(App.TerminalUser.UserName))
            {
                if (App.TerminalUser.UserName.ToLower().Contains("alpha"))
                {
                    sourceUrl = $"{protocol}portal.staging.example/alpha/embeddedview.htm?originalUrl={url64}";

                }

                if (App.TerminalUser.UserName.ToLower().Contains("beta"))
                {
                    sourceUrl = $"{protocol}portal.staging.example/embeddedview.htm?originalUrl={url64}";

                }
            }
       

            // Assigning Source starts loading, which raises Navigating and then Navigated.
            ProviderWebView.Source = sourceUrl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // GetAuthenticated is async void, so the Eval below runs without waiting for the
            // passcode page.
            GetAuthenticated();

            ProviderWebView.Eval("CURRENT_DISCOVERED_SCOPE.NavigateTo('#!/boltOn/prinozoProviderTurns/register?user=" + App.TerminalUser.UserName + "')");
        }

        /// <summary>
        /// Opens a scanner modally, using the front camera if configured. Each scan result closes
        /// the scanner on the main thread and passes the decoded text to the page's handleScanValue
        /// function.
        /// </summary>
        private async void ScanTicketBarCode()
        {
            var options = new MobileBarcodeScanningOptions();
            if (App.UseFrontCamera)
            {
                options.UseFrontCameraIfAvailable = true;
            }
            var scanPage = new ZXingScannerPage(options);

            scanPage.Title = "PRINOZO® code scanning";
            scanPage.DefaultOverlayTopText = "Align red line across the scanned code";
            scanPage.DefaultOverlayShowFlashButton = true;

            scanPage.OnScanResult += (result) =>
            {
                // Scanning is turned off before the modal is dismissed.
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                    var response = result.Text;
                    ProviderWebView.Eval("callfunc('handleScanValue','" + response + "')");
                });
            };

            await Navigation.PushModalAsync(scanPage);
        }

        /// <summary>
        /// Shows the passcode page only while App.TerminalAuthenticated is false.
        /// </summary>
        private async void GetAuthenticated()
        {
            if (!App.TerminalAuthenticated)
            {
                await Navigation.PushModalAsync(new PassCodePage(), true);
            }
        }

        void SaleView()
        {
            ProviderWebView.Eval("CURRENT_DISCOVERED_SCOPE.NavigateTo('#!/boltOn/prinozoProviderTurns/register?user=" + App.TerminalUser.UserName + "')");
        }

        void GoToTableLayoutPage()
        {
            ProviderWebView.Eval("CURRENT_DISCOVERED_SCOPE.NavigateTo('#!/boltOn/prinozoTableLayout/tableLayout')");
        }

        void GoToSchedulerPage()
        {
            ProviderWebView.Eval("CURRENT_DISCOVERED_SCOPE.NavigateTo('#!/boltOn/prinozoCalendar/calendar')");
            
        }
        void TechView()
        {
            ProviderWebView.Eval("CURRENT_DISCOVERED_SCOPE.NavigateTo('#!/boltOn/prinozoProviderTurns/turns')");

        }

        /// <summary>
        /// Clears the flag and shows the passcode page; the next OnAppearing checks the flag again.
        /// </summary>
        async void Logout()
        {
            App.TerminalAuthenticated = false;
            await Navigation.PushModalAsync(new PassCodePage(), true);
        }

        private void ProviderWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string domain = string.Empty;
            string urlText = string.Empty;
            try
            {
                string[] urlArray = e.Url.Split('/').ToArray();
                if (urlArray.Length > 2)
                {
                    domain = urlArray[2];
                }
                if (urlArray.Length > 3)
                {
                    urlText = urlArray[3];
                }

                switch (domain?.ToLower())
                {
                    case "neworder":
                        e.Cancel = true;
                        Navigation.PushAsync(new Page());
                        break;
                    case "checkoutorder":
                        e.Cancel = true;
                        CheckoutOrder(urlText);
                        break;
                    case "getauth":
                        e.Cancel = true;
                        // The token is sent only while the current page shares the portal's
                        // origin.
                        if (IsPortalPage(currentPageUrl))
                        {
                            ProviderWebView.Eval("callfunc('setAuth','" + App.Token + "')");
                        }
                        break;
                    case "printorder":
                        e.Cancel = true;
                        PrintUnpaidReceiptOnNetworkPrinter(urlText);
                        break;
                    case "customprint":
                        e.Cancel = true;                        
                        CustomPrint(urlText);                        
                        break;
                    case "nexgoprint":
                        e.Cancel = true;
                        NexgoPrint(urlText);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors raised while splitting or dispatching are shown as a short toast.
                DependencyService.Get<IDeviceInfo>().ShortToast("Couldn't get expected information. Please try again." + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Print custom data via the print service.
        /// </summary>
        async void CustomPrint(string base64String)
        {
            // The payload is Base64 text of JSON, decoded and then deserialized into
            // CustomPrintData. Only the print call is inside the try block, and its failure shows
            // an alert.
            var decodedData = Base64Helpers.ConverFrom(base64String);
            var jsonHelpers = new JsonHelpers<CustomPrintData>();
            var jsonData = jsonHelpers.JsonDeserializer(decodedData);
            try
            {
                await PrinozoPrintService.CustomPrint(jsonData);
            }
            catch
            {
                await DisplayAlert("Printing", "Unable to print", "OK");
            }

        }

        /// <summary>
        /// Decodes and deserializes a payload in the same format as CustomPrint.
        /// </summary>
        async void NexgoPrint(string base64String)
        {
            // Decod data 
            var decodedData = Base64Helpers.ConverFrom(base64String);
            var jsonHelpers = new JsonHelpers<CustomPrintData>();
            var jsonData = jsonHelpers.JsonDeserializer(decodedData);
        }
        /// <summary>
        /// Fetches a sale order through the API by putting the order number in the saleorders
        /// query.
        /// </summary>
        private async System.Threading.Tasks.Task<SaleOrderDto> GetSaleOrderByOrderNumberAsync(string orderNumber)
        {
            var apiHelper = new PrinozoApi<SaleOrderDto>();
            return await apiHelper.GetAsync("saleorders?ordernumber=" + orderNumber);
        }

        /// <summary>
        /// Loads the order and opens the payment page with an empty second argument. Failures of
        /// either step are shown as a toast.
        /// </summary>
        private async void CheckoutOrder(string orderNumber)
        {
            try
            {
                var saleOrder = await GetSaleOrderByOrderNumberAsync(orderNumber);
                await Navigation.PushAsync(new SelectPaymentMethodPage(saleOrder, ""));
            }
            catch (Exception ex)
            {
                DependencyService.Get<IDeviceInfo>().ShortToast("Couldn't get expected information. Please try again." + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing if no order is found. With UsePOSX, the receipt goes to the POSX service
        /// and the method returns. Otherwise it prints to the network printer at
        /// ReceiptPrinterIpAddress, and errors appear in an alert.
        /// </summary>
        public async void PrintUnpaidReceiptOnNetworkPrinter(string orderNumber)
        {
            var saleOrder = await GetSaleOrderByOrderNumberAsync(orderNumber);
            if (saleOrder != null)
            {

                if (App.UsePOSX)
                {
                    // Print via POSX service.
                    PrinozoPrintService.PosxPrintUnpaidReceipt(saleOrder);
                    return;
                }
                try
                {
                    await PrinozoPrintService.PrintUnpaidReceiptAsync(App.ReceiptPrinterIpAddress, saleOrder);

                }
                catch (Exception ex)
                {

                    await DisplayAlert("Exception:", ex.Message, "OK");
                }

            }
        }
    }
}
