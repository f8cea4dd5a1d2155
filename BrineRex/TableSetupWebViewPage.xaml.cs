/*
 * Shows the portal's table-layout view in a WebView with editing turned on, and reacts to command
 * URLs that the page navigates to. The constructor derives the portal address from the host in
 * App.ServerURL and remembers that host as portalHost; each successful navigation updates
 * currentPageHost. Intercepted settable and openorder commands store the chosen table or order in
 * App state and close the page, while getauth injects App.Token only when the two hosts match.
 */
using System;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrineRex.Models;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using System.Net.Http;
using Newtonsoft.Json;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableSetupWebViewPage: ContentPage
    {
		private string portalHost;
		private string currentPageHost;
        public TableSetupWebViewPage(string action)
        {
            InitializeComponent();
			TableLayoutWebView.Navigating += TableLayoutWebView_Navigating;

			string apiUrl = App.ServerURL;
			string[] strArr = apiUrl.Split('/');
			string acctDomain = strArr[2];
			string storename = string.Empty;

			if (strArr[3] != null)
				storename = "/" + strArr[3];

			var http = "https://";
			// Unlike the layout page, this route adds enableedit=true. The whole route is
			// Base64-encoded and URL-escaped so that it forms one originalUrl value.
			var boltOnUrl = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes("/boltOn/prinozoTableLayout/tableLayout?apiUrl=" + App.ServerURL + "&storeid=" + App.StoreId + "&action=" + action + "&deviceId=" + App.DeviceId + "&enableedit=true")));

			// Plain http is used only when the host contains one of these two texts; otherwise the
			// URL uses https.
			if (acctDomain.Contains("192.168") || acctDomain.Contains("10.1"))
				http = "http://";

			storename = string.Empty; 
			var newUrl = http + acctDomain + storename + "/portal/embeddedview.htm?originalUrl=" + boltOnUrl;

			if (App.TerminalUser != null && !string.IsNullOrEmpty(App.TerminalUser.UserName))
			{
				// These user-name checks replace the portal URL with fixed paths. Since beta is
				// tested last, it wins when a name contains both words.
				if (App.TerminalUser.UserName.ToLower().Contains("alpha"))
					newUrl = http + "portal.cloudpos.example/alpha/embeddedview.htm?originalUrl=" + boltOnUrl;

				if (App.TerminalUser.UserName.ToLower().Contains("beta"))
					newUrl = http + "portal.cloudpos.example/embeddedview.htm?originalUrl=" + boltOnUrl;
			}

			// GetHost returns null for an unparsable URL, which then blocks every getauth reply.
			portalHost = GetHost(newUrl);
			TableLayoutWebView.Navigated += TableLayoutWebView_Navigated;
			TableLayoutWebView.Source = newUrl;
		}

		private static string GetHost(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : null;
		}

		void TableLayoutWebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			if (e.Result == WebNavigationResult.Success)
				currentPageHost = GetHost(e.Url);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			this.GetAuthenticated();

			// The passcode check is fired without awaiting, so the page reload script does not
			// wait for the modal.
			await TableLayoutWebView.EvaluateJavaScriptAsync("CURRENT_DISCOVERED_SCOPE.reloadCurrentRoute()");
		}

		async void GetAuthenticated()
		{
			if (!App.TerminalAuthenticated)
			{
				await Navigation.PushModalAsync(new PassCodePage(), true);
			}
		}

		void TableLayoutWebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			string querystring = string.Empty;
			string data = string.Empty;
			string tableName = string.Empty;
			try
			{
				string[] boltUrl = e.Url.Split('/');
				if (boltUrl.Length >= 3)
					querystring = boltUrl[2];

				if (boltUrl.Length >= 4)
					data = boltUrl[3];

				if (boltUrl.Length >= 5)
					tableName = Uri.UnescapeDataString(boltUrl[4]);

				switch (querystring.ToLower())
				{
					case "settable":
						// Setting Cancel keeps the command URL from loading. Parse failures or a
						// null App.SaleOrder land in the catch, which shows a toast, and the page
						// stays open.
						e.Cancel = true;
						App.TableId = App.SaleOrder.TableId = long.Parse(data);

						if (!string.IsNullOrEmpty(tableName))
							App.TableName = App.SaleOrder.TableName = tableName;

						Navigation.PopAsync();
						break;

					case "openorder":
						e.Cancel = true;
						App.SaleOrderIdToOpen = long.Parse(data);
						Navigation.PopAsync();
						break;

					case "getauth":
						e.Cancel = true;
						// The host check ensures the token reaches only a page loaded from the
						// portal host; the comparison ignores case.
						if (!string.IsNullOrEmpty(portalHost) &&
							string.Equals(currentPageHost, portalHost, StringComparison.OrdinalIgnoreCase))
							TableLayoutWebView.Eval("callfunc('setAuth','" + App.Token + "')");
						break;
				}
			}
			catch (Exception ex)
			{
				DependencyService.Get<IDeviceInfo>().ShortToast("Couldn't get expected information. Please try again." + System.Environment.NewLine + ex.Message);
			}
		}
	}
}
