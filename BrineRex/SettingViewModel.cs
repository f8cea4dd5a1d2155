/*
 * Runs the settings form. On construction it shows a welcome on the configured customer display,
 * loads the first stored server and terminal rows into its properties, and creates LoginCommand,
 * whose enablement comes from CanSaveSettings. Every property setter re-queries that command, so
 * the save button follows the fields as they change. A save first copies the form into the App
 * static settings. Then, with internet access, it fetches device users and categories from the
 * cloud service, writes them along with the server, terminal and app-setting rows to the local
 * database, and validates the device licence. The outcome goes back through the DoneSettings
 * callback supplied by the page.
 */
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using BrineRex.Payment;
using System;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineRex
{
	public class SettingViewModel : BaseViewModel
	{
		/// <summary>
		/// Fetched only when App.UseEloPaypoint is true at construction; otherwise it stays null.
		/// </summary>
		private IEloPaypointService eloPaypoint;
		private IDeviceInfo deviceInfo;
		private PrinozoDatabase database;

		/// <summary>
		/// Callbacks set by the owning page. DoneSettings receives the final success or error text
		/// of a save, and DiplayScanCodePage is invoked unchecked, so both must be assigned before
		/// the commands can run.
		/// </summary>
		public Action<string> DoneSettings;
		public Action<string> DisplayMessage;
		public Action DiplayScanCodePage;

		public SettingViewModel()
		{
			database = new PrinozoDatabase();
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			Title = "SETTINGS";

			// This check is independent of the POSX/HP choice below, so with Elo enabled the
			// welcome appears on the Elo display and also on one of the other two.
			if (App.UseEloPaypoint)
			{
				eloPaypoint = DependencyService.Get<IEloPaypointService>();
				eloPaypoint.EnablePeripherals(true);
				eloPaypoint.ShowCustomerDisplay("PRINOZO Sytem", App.BusinessName ?? "");
			}

			if (App.UsePOSX)
			{
				VFDService.Print("* PRINOZO Sytem *", App.BusinessName ?? "");
				VFDService.PrintViceLCD(new VFDdata()
				{
					type = "text",
					title = "** PRINOZO System **",
					content = App.BusinessName ?? "",
				});
			}
			else
			{
				HPCFDdata data = new HPCFDdata();
				data.ScreenName = "Setting";
				data.CompanyName = App.BusinessName;
				data.ImageUrl = CFDEnum.PrinozoQR.ToString();
				data.Name = "** PRINOZO System **";
				// The QR payload is the store key followed directly by today's date in the current
				// culture's default format, so it changes every day.
				data.QRCodeData = string.Format("{0}{1}", App.StoreKey, DateTime.Today);

				HPCFDService.PrintHPCDF(data);
			}

			// The commands must exist before ReadSettings, because every property setter calls
			// LoginCommand.ChangeCanExecute. With a null command the first assignment would throw,
			// and ReadSettings' empty catch would hide it and leave the form blank.
			LoginCommand = new Command(OnSaveSettings, CanSaveSettings);
			ScanCodeCommand = new Command(OnScanCode);
			ReadSettings();
		}

		void OnScanCode(object obj)
		{
			DiplayScanCodePage();
		}

		/// <summary>
		/// Saves without going through the command. It requires non-blank business, server and
		/// store names, fills the same terminal defaults as CanSaveSettings, then runs the save. If
		/// any required field is blank it does nothing.
		/// </summary>
		public void SaveSettings()
		{
			if (!string.IsNullOrWhiteSpace(this.BusinessName) &&
						!string.IsNullOrWhiteSpace(this.ServerName) &&
						!string.IsNullOrWhiteSpace(this.StoreName))
			{
				if (string.IsNullOrWhiteSpace(this.TerminalIp))
				{
					this.TerminalIp = "192.168.1.99";
				}

				if (TerminalPort == 0)
					this.TerminalPort = 10009;

				OnSaveSettings(null);
			}
		}

		/// <summary>
		/// Restores only the server name, business name and terminal IP from the first stored rows.
		/// Store name, port and credentials are not reloaded, so they start empty or zero.
		/// </summary>
		void ReadSettings()
		{
			try
			{
				var aServerConnection = this.database.GetAllServerConnections().FirstOrDefault();
				if (aServerConnection != null)
				{
					// The saved URL holds the whole API address; the form takes back the server part
					// that OnSaveSettings builds it from ("merchants", or host:port for "local").
					this.ServerName = new Uri(aServerConnection.ApiServerUrl).Authority.Replace(".cloudpos.example", "");
					this.BusinessName = aServerConnection.BusinessName;
				}

				var aTerminalConnection = this.database.GetAllTerminalConnections().FirstOrDefault();
				if (aTerminalConnection != null)
				{
					this.TerminalIp = aTerminalConnection.TerminalIP;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Besides checking, this fills in the default terminal IP and port, so any enabled save
		/// already has them. Those assignments raise ChangeCanExecute again, which can re-enter
		/// this method; the second pass finds the values set and assigns nothing, so it stops.
		/// Unlike SaveSettings, it accepts whitespace-only business and store names.
		/// </summary>
		bool CanSaveSettings(object arg)
		{
			if (!string.IsNullOrEmpty(BusinessName) &&
						!string.IsNullOrEmpty(StoreName) &&
						!string.IsNullOrWhiteSpace(ServerName))
			{
				if (string.IsNullOrWhiteSpace(this.TerminalIp))
				{
					this.TerminalIp = "192.168.1.99";
				}

				if (TerminalPort == 0)
					this.TerminalPort = 10009;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Precondition: StoreName is non-null, which CanSaveSettings and SaveSettings ensure. App
		/// settings are changed before the internet check, so an offline or failed save still
		/// leaves them in memory for this session without writing them to the database.
		/// </summary>
		async void OnSaveSettings(object arg)
		{
			if (string.IsNullOrEmpty(this.UserName))
			{
				this.UserName = "YOUR_DEFAULT_USERNAME";
			}

			if (string.IsNullOrEmpty(this.Password))
			{
				this.Password = "YOUR_DEFAULT_PASSWORD";
			}

			if (string.IsNullOrEmpty(this.ServerName))
			{
				this.ServerName = "merchants";
			}

			App.StoreId = this.StoreName;

			if (this.StoreName.ToLower() == "local")
				App.ServerURL = "http://" + this.ServerName;
			else
				App.ServerURL = "https://" + this.ServerName + ".cloudpos.example/" + this.StoreName;

			if (!App.ServerURL.EndsWith("/api"))
				App.ServerURL += "/api";

			if (!App.ServerURL.EndsWith("/"))
				App.ServerURL += "/";

			this.UserName = this.UserName.ToLower();
			App.UserName = this.UserName;

			// The token is the Base64 of the UTF-8 bytes of the lowercased user name, a colon and
			// the password, which is the HTTP Basic authentication format.
			App.Token = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.UserName + ":" + this.Password));
			App.BusinessName = this.BusinessName;
			App.BusinessAddress = string.Empty;
			App.BusinessCityState = string.Empty;
			App.BusinessPhone = string.Empty;
			App.TerminalType = PaymentTerminalType.Pax_S_Series;
			App.TerminalIpAddress = this.TerminalIp;
			App.TerminalPort = this.TerminalPort;
			App.PriceOnKitchen = false;
			App.ReceiptCopies = 1;
			App.IntegratedPaymentMode = true;
			App.CustomerInterface = false;
			App.OnScreenSignature = true;
			App.AskTip = true;
			App.AskCashBack = false;
			App.StopCreditCardTermPrint = false;
			App.PrintPRINOZOMerchantReceipt = true;
			App.ReportFunctionOff = false;
			App.CashiersSeeAll = true;

			try
			{
				this.IsBusy = true;

				// Without internet access nothing is fetched or written to the database; the
				// finally block still clears IsBusy.
				if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				{
					this.deviceInfo.LongToast("PRINOZO Store could not access to the internet");
					this.IsBusy = false;
					return;
				}

				var service = new PrinozoCloudService();

				this.deviceInfo.ShortToast("Connecting cloud server...");

				// The device user list is required. A null result or an empty JSON array aborts
				// the save before any database write, and this is reported by toast only, not
				// through DoneSettings.
				var userList = await service.GetDeviceUsers();
				if (userList == null || userList.JsonStringProperty == "[]")
				{
					this.deviceInfo.LongToast("Incorrect settings or unable to contact cloud servers. Please try again");
					return;
				}

				// Only one row is kept current: the last stored list gets the new JSON, and a new
				// row is inserted only when none exists. Categories below follow the same rule.
				var existingUserList = this.database.GetAllDeviceUserLists().LastOrDefault();
				if (existingUserList != null)
				{
					existingUserList.JsonStringProperty = userList.JsonStringProperty;
					this.database.SaveDeviceUserList(existingUserList);
				}
				else
				{
					this.database.SaveDeviceUserList(userList);
				}

				this.deviceInfo.LongToast("Setting up PRINOZO Store...");

				// Categories are optional: a null or empty result is skipped and the save
				// continues.
				var categories = await service.GetCategories();
				if (categories != null && categories.JsonStringProperty != "[]")
				{
					var existingCategory = this.database.GetAllCategories().LastOrDefault();
					if (existingCategory != null)
					{
						existingCategory.JsonStringProperty = categories.JsonStringProperty;
						this.database.SaveCategory(existingCategory);
					}
					else
					{
						this.database.SaveCategory(categories);
					}
				}

				// An existing row keeps its StoreId; only a newly created row takes App.StoreId.
				var serverConnection = this.database.GetAllServerConnections().FirstOrDefault();
				if (serverConnection != null)
				{
					serverConnection.BusinessName = this.BusinessName;
					serverConnection.BusinessAddress = string.Empty;
					serverConnection.BusinessCityState = string.Empty;
					serverConnection.BusinessPhone = string.Empty;
					serverConnection.ApiServerUrl = App.ServerURL;
					serverConnection.UserName = this.UserName;
					serverConnection.Password = this.Password;
				}
				else
				{
					serverConnection = new ServerConnection()
					{
						BusinessName = this.BusinessName,
						BusinessAddress = string.Empty,
						BusinessCityState = string.Empty,
						BusinessPhone = string.Empty,
						StoreId = App.StoreId,
						ApiServerUrl = App.ServerURL,
						UserName = this.UserName,
						Password = this.Password
					};
				}

				this.database.SaveServerConnection(serverConnection);

				// AskTip is true when updating an existing row but false for a new row; App.AskTip
				// follows the saved row, so it does not change after a restart.
				var terminalConnection = this.database.GetAllTerminalConnections().FirstOrDefault();
				if (terminalConnection != null)
				{
					terminalConnection.TerminalType = "Pax_S_Series";
					terminalConnection.TerminalIP = this.TerminalIp;
					terminalConnection.TerminalPort = this.TerminalPort;
					terminalConnection.IntegratedTerminalMode = true;
					terminalConnection.CustomerInterface = false;
					terminalConnection.AskTip = true;
					terminalConnection.AskCashBack = false;
					terminalConnection.ReceiptCopies = 1;
				}
				else
				{
					terminalConnection = new TerminalConnection()
					{
						TerminalType = PaymentTerminalType.Pax_S_Series.ToString(),
						TerminalIP = this.TerminalIp,
						TerminalPort = this.TerminalPort,
						IntegratedTerminalMode = true,
						CustomerInterface = false,
						AskTip = false,
						AskCashBack = false,
						ReceiptCopies = 1
					};
				}

				this.database.SaveTerminalConnection(terminalConnection);
				App.AskTip = terminalConnection.AskTip;

				App.TechRequired = false;
				App.ShowAllProducts = true;
				App.ReportFunctionOff = false;
				// Saving always switches the Elo and POSX displays off, both in memory and in the
				// stored app settings. From then on the constructor's display branches take the HP
				// path.
				App.UseEloPaypoint = false;
				App.UsePOSX = false;

				var appSetting = database.GetAllAppSettings().FirstOrDefault();
				if (appSetting != null)
				{
					appSetting.BusinessType = "NativeRestaurant";
					appSetting.TechRequired = false;
					appSetting.ShowAllProducts = true;
					appSetting.ReportFunctionOff = false;
					appSetting.UseEloPaypoint = false;
					appSetting.UsePOSX = false;
					appSetting.UseLabelPrinter = false;
				}
				else
				{
					appSetting = new AppSettings()
					{
						BusinessType = "NativeRestaurant",
						TechRequired = false,
						ShowAllProducts = true,
						ReportFunctionOff = false,
						UseEloPaypoint = false,
						UsePOSX = false,
						UseLabelPrinter = false
					};
				}
				database.SaveAppSetting(appSetting);

				// Licence validation runs only with a non-empty device identifier. If it throws,
				// the catch reports an error even though every database write above has already
				// completed.
				if (deviceInfo != null)
				{
					var mid = deviceInfo.GetUniqueIdentifier();
					if (!string.IsNullOrEmpty(mid))
					{
						var prinozoLicense = new PrinozoLicense();
						await prinozoLicense.ValidateDeviceAsync(StringHelpers.GetFormatted(mid), App.BusinessName);
					}
				}

				// Reached only after all writes; the catch instead passes the exception message
				// prefixed with "Error: ".
				this.DoneSettings("Settings saved successfully");
			}
			catch (Exception e)
			{
				this.DoneSettings("Error: " + e.Message);
			}
			finally
			{
				this.IsBusy = false;
			}
		}

		#region Properties
		string businessName;
		public string BusinessName
		{
			get { return businessName; }
			// Every setter calls ChangeCanExecute, so the save button re-evaluates CanSaveSettings
			// on each change.
			set { SetProperty(ref businessName, value); LoginCommand.ChangeCanExecute(); }
		}

		string storeName;
		public string StoreName
		{
			get { return storeName; }
			set { SetProperty(ref storeName, value); LoginCommand.ChangeCanExecute(); }
		}

		string serverName;
		public string ServerName
		{
			get { return serverName; }
			set { SetProperty(ref serverName, value); LoginCommand.ChangeCanExecute(); }
		}

		string userName;
		public string UserName
		{
			get { return userName; }
			set { SetProperty(ref userName, value); LoginCommand.ChangeCanExecute(); }
		}

		string password;
		public string Password
		{
			get { return password; }
			set { SetProperty(ref password, value); LoginCommand.ChangeCanExecute(); }
		}

		string terminalIp;
		public string TerminalIp
		{
			get { return terminalIp; }
			// Assigns the field directly rather than through SetProperty, so it raises no
			// property-change notification. Defaults written by CanSaveSettings or SaveSettings
			// are therefore not pushed to bound views.
			set { terminalIp = value; LoginCommand.ChangeCanExecute(); }
		}

		int terminalPort;
		public int TerminalPort
		{
			get { return terminalPort; }
			set { SetProperty(ref terminalPort, value); LoginCommand.ChangeCanExecute(); }
		}

		string terminalUserName;
		public string TerminalUserName
		{
			get { return terminalUserName; }
			set { terminalUserName = value; LoginCommand.ChangeCanExecute(); }
		}

		public Command LoginCommand { get; private set; }
		public Command ScanCodeCommand { get; private set; }

		#endregion
	}
}
