/*
 * Backs a host settings screen: it loads the first stored server connection into bindable
 * properties, and on save it builds the server URL and credential token, then checks them with a
 * request to the server. If that succeeds, it writes the connection to the local database and
 * pushes the business details to the server. ReadCloudSettings fills the same properties from the
 * server's settings list. DeleteSettings clears the stored connection and app settings. Results go
 * back to the page through the two Action fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;

namespace BrineRex
{
    public class SettingServerViewModel : BaseViewModel
    {
        /// <summary>
        /// Invoked after a successful save. It is called directly, so the page must assign it
        /// before SaveCommand runs.
        /// </summary>
        public Action DoneLogin;
        /// <summary>
        /// Receives the validation message when no server name was entered. It is called directly,
        /// so it must be assigned before saving.
        /// </summary>
        public Action<string> DisplayMessage;

        /// <summary>
        /// Created per view model and used for reading, saving and deleting connections and app
        /// settings.
        /// </summary>
        private readonly PrinozoDatabase database;
        /// <summary>
        /// Resolved as the global instance. It is used only to show short toast messages.
        /// </summary>
        private IDeviceInfo deviceInfo;

        public SettingServerViewModel()
        {
            database = new PrinozoDatabase();

            Title = "HOST SETTINGS";

            deviceInfo = DependencyService.Get<IDeviceInfo>(DependencyFetchTarget.GlobalInstance);
            // Runs in the constructor, so the bound properties already hold the stored values when
            // the page first binds.
            ReadData();

            SaveCommand = new Command(async () => await OnSaveSettingsAsync());
        }

        /// <summary>
        /// Each of the four names it looks for maps to one property, the same pairs the save step
        /// sends. For example, "Store_Slogan" maps to BusinessName. A name missing from the
        /// response leaves its property as it was.
        /// </summary>
        internal async Task ReadCloudSettings()
        {
            var api = new PrinozoApi<List<GabsSetting>>();
            var settings = await api.GetAsync("Settings");
            // A null response leaves every property unchanged.
            if (settings == null)
                return;


            // Only the first match is used if the server returns duplicate names.
            var setting = settings.Where(x => x.Name == "Store_Slogan").FirstOrDefault();
            if (setting != null)
                BusinessName= setting.Value;

            setting = settings.Where(x => x.Name == "Address_Line").FirstOrDefault();
            if (setting != null)
                BusinessAddress = setting.Value;

            setting = settings.Where(x => x.Name == "City").FirstOrDefault();
            if (setting != null)
                BusinessCityState = setting.Value;

            setting = settings.Where(x => x.Name == "Phone").FirstOrDefault();
            if (setting != null)
                BusinessPhone = setting.Value;
        }

        /// <summary>
        /// When the database holds no connection, all properties keep their defaults.
        /// </summary>
        private void ReadData()
        {
            var serverConnection = database.GetAllServerConnections().FirstOrDefault();
            if (serverConnection !=null)
            {
                BusinessName = serverConnection.BusinessName;
                BusinessAddress = serverConnection.BusinessAddress;
                BusinessCityState = serverConnection.BusinessCityState;
                BusinessPhone = serverConnection.BusinessPhone;
                BusinessEmail = serverConnection.BusinessEmail;
                PromoMessage = serverConnection.PromoMessage;

                StoreId = serverConnection.StoreId;
                ServerName =  serverConnection.ApiServerUrl.ToLower().Replace("/api/", "");                
                UserName = serverConnection.UserName;
            }
        }

        /// <summary>
        /// Each pass deletes the first server connection and the first app setting, then waits 500
        /// ms. The loop repeats while any server connection remains, and its condition looks only
        /// at connections.
        /// </summary>
        internal async void DeleteSettings()
        {
            do
            {
                var serverConnection = database.GetAllServerConnections().FirstOrDefault();
                if (serverConnection != null)
                {
                    database.DeleteServerConnection(serverConnection.ID);
                }

                var appSetting = database.GetAllAppSettings().FirstOrDefault();
                if (appSetting != null)
                {
                    database.DeleteAppSettings(appSetting.ID);
                }

                await Task.Delay(500);

            }
            while (database.GetAllServerConnections().Count() > 0);
        }

        private async Task OnSaveSettingsAsync()
        {
            // An empty server name skips everything and only reports "Invalid data entry".
            if (!string.IsNullOrEmpty(ServerName))
            {
                App.BusinessName = BusinessName;
                App.BusinessAddress = BusinessAddress;
                App.BusinessCityState = BusinessCityState;
                App.BusinessPhone = BusinessPhone;
                App.BusinessEmail = BusinessEmail;
                App.PromoMessage = PromoMessage;


                if (ServerName.ToLower().Contains("http://") || ServerName.ToLower().Contains("https://"))
                    App.ServerURL = ServerName;
                else
                    App.ServerURL = "https://" + ServerName;

                if (!App.ServerURL.EndsWith("/api"))
                    App.ServerURL += "/api";

                if(!App.ServerURL.EndsWith("/"))
                    App.ServerURL += "/";

                App.StoreId = StoreId;
                App.UserName = UserName;

                // When no password was typed, it is recovered from the current token: the token is
                // base64-decoded and the second colon-separated field is taken.
                if (string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(App.Token))
                {
                    byte[] data = System.Convert.FromBase64String(App.Token);
                    string base64Decoded = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                    Password = base64Decoded.Split(':')[1];
                }
                // The token is the base64 of "user:password", the same format decoded above.
                App.Token = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(UserName + ":" + Password));
                
                try
                {
                    IsBusy = true;
                    var api = new PrinozoApi<List<DeviceUserDto>>();
                    // Fetches device users as a credential check. A null result is treated as
                    // wrong settings. The App values above are assigned before this call, so they
                    // hold the new entries even when the check fails.
                    var result = await api.GetAsync("DeviceUsers");
                    IsBusy = false;
                    if (result == null)
                    {
                        deviceInfo.ShortToast("Incorrect server settings. Try again");

                        return;
                    }

                    // Only the first stored connection is updated. A new one is built only when
                    // none exists, so saving keeps a single record.
                    var serverConnection = database.GetAllServerConnections().FirstOrDefault();
                    if (serverConnection != null)
                    {
                        serverConnection.BusinessName = BusinessName;
                        serverConnection.BusinessAddress = BusinessAddress;
                        serverConnection.BusinessCityState = BusinessCityState;
                        serverConnection.BusinessPhone = BusinessPhone;
                        serverConnection.BusinessEmail = BusinessEmail;
                        serverConnection.PromoMessage = PromoMessage;

                        serverConnection.StoreId = StoreId;
                        serverConnection.ApiServerUrl = App.ServerURL;
                        serverConnection.UserName = UserName ;
                        serverConnection.Password = Password;
                    }
                    else
                    {
                        serverConnection = new ServerConnection()
                        {
                            BusinessName = BusinessName,
                            BusinessAddress = BusinessAddress,
                            BusinessCityState = BusinessCityState,
                            BusinessPhone = BusinessPhone,
                            BusinessEmail = BusinessEmail,
                            PromoMessage = PromoMessage,

                            StoreId = StoreId,
                            ApiServerUrl = App.ServerURL,
                            UserName = UserName,
                            Password = Password,
                        };
                    }
                    // The local save happens before the cloud upload. If the upload fails, the
                    // connection is still stored locally and the catch shows the error as a toast.
                    database.SaveServerConnection(serverConnection);

                    //save it on the cloud
                    IsBusy = true;
                    deviceInfo.ShortToast("saving setting to the cloud...");

                    // Email and promo message are kept locally only. These four names match the
                    // ones ReadCloudSettings reads back.
                    var gabsSettings = new List<GabsSetting>();
                    gabsSettings.Add(new GabsSetting() {  Name= "Address_Line", Value = BusinessAddress });
                    gabsSettings.Add(new GabsSetting() {  Name= "City", Value = BusinessCityState });
                    gabsSettings.Add(new GabsSetting() {  Name= "Phone", Value = BusinessPhone });
                    gabsSettings.Add(new GabsSetting() {  Name= "Store_Slogan", Value = BusinessName});
                    var api2 = new PrinozoApi<List<GabsSetting>>();
                    await api2.PutAsync("Settings", gabsSettings);
                    IsBusy = false;

                    // Reached only after both the credential check and the upload complete without
                    // an exception.
                    DoneLogin();
                }
                catch (Exception ex)
                {
                    // Any exception from the requests or the database ends up here. DoneLogin is
                    // then not called.
                    deviceInfo.ShortToast(ex.Message);
                }
            }
            else
            {
                DisplayMessage("Invalid data entry");
            }
        }

        #region Properties
        private string storeId;
        public string StoreId
        {
            get { return storeId; }
            set { SetProperty(ref storeId, value); }
        }

        private string serverName;
        public string ServerName
        {
            get { return serverName; }
            set { SetProperty(ref serverName, value); }
        }

        private string storeName;
        public string StoreName
        {
            get { return storeName; }
            set { SetProperty(ref storeName, value); }
        }

        private string businessName;
        public string BusinessName
        {
            get { return businessName; }
            set { SetProperty(ref businessName, value); }
        }

        private string businessAddress;
        public string BusinessAddress
        {
            get { return businessAddress; }
            set { SetProperty(ref businessAddress, value); }
        }

        private string businessCityState;
        public string BusinessCityState
        {
            get { return businessCityState; }
            set { SetProperty(ref businessCityState, value); }
        }

        private string businessPhone;
        public string BusinessPhone
        {
            get { return businessPhone; }
            set { SetProperty(ref businessPhone, value); }
        }

        private string businessEmail;
        public string BusinessEmail
        {
            get { return businessEmail; }
            set { SetProperty(ref businessEmail, value); }
        }

        private string promoMessage;
        public string PromoMessage
        {
            get { return promoMessage; }
            set { SetProperty(ref promoMessage, value); }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        /// <summary>
        /// Stored as entered in the ServerConnection record and also folded into App.Token during
        /// save.
        /// </summary>
        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        #endregion

        /// <summary>
        /// Created in the constructor and bound by the page. Each execution starts
        /// OnSaveSettingsAsync.
        /// </summary>
        public Command SaveCommand { get; private set; }

    }
}
