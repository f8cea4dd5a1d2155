/*
 * Backs the contact and about screen. It chooses the logo from the host part of App.ServerURL,
 * shows the app version and formatted device id, and, when a server URL is set, asks a remote
 * version endpoint whether an update exists. GetHelp sends a help request carrying the business
 * details, and GetAuthenticated raises the authentication modal for unauthenticated POS terminals.
 * DownloadSoftwareUpdate either tells the user to update through the terminal's own store or opens
 * the download link, depending on the payment terminal type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.PrinozoGiftCard;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;

namespace BrineRex
{
    public class ContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned by the view and invoked directly: PushModal by GetAuthenticated,
        /// AskVersionDownload by CheckVersion with the prompt text.
        /// </summary>
        public System.Action PushModal;
        public System.Action<string> AskVersionDownload;

        private string logoImage;
        public string LogoImage
        {
            get { return logoImage; }
            set { SetProperty(ref logoImage, value); }
        }

        private string appVersionText;
        public string AppVersionText
        {
            get { return appVersionText; }
            set { SetProperty(ref appVersionText, value); }
        }

        private string deviceIdText;
        public string DeviceIdText
        {
            get { return deviceIdText; }
            set { SetProperty(ref deviceIdText, value); }
        }

        private IFileOperation fileService;
        private IDeviceInfo deviceInfo;
        private readonly IPrintService printSrv;

        public ContactViewModel()
        {
            fileService = DependencyService.Get<IFileOperation>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            printSrv = DependencyService.Get<IPrintService>();

            if (!string.IsNullOrEmpty(App.ServerURL))
            {
                var serverURLList = App.ServerURL.Split('/');
                var serverPrefix = serverURLList[2].ToLower();

                // The lower-cased host is matched against a fixed substring to choose between the
                // two logo files.
                if (serverPrefix.Contains("cyveto"))
                    LogoImage = "CyveTo.png";
                else   
                    LogoImage = "prinozo_logo_full.png";
                
                // Version checking runs only when a server URL is configured; it is
                // fire-and-forget, so the constructor does not wait for it.
                CheckVersion();
            }
            else
            {
                LogoImage = "prinozo_logo_full.png";
            }

            AppVersionText = "Powered by PRINOZO® v" + deviceInfo.GetExecutingAssemblyVersion();

            DeviceIdText = (deviceInfo.GetUniqueIdentifier()?.ToUpper()).GetFormatted();

        }

        private async Task GiftCardServiceAsync()
        {
            PrinozoGiftCardService service = new PrinozoGiftCardService();

            bool authenticated = await service.AuthenticateAsync();

            if (!authenticated) 
                return;

            var trans = new GiftCardTran();

            trans.CardNumber = "4049349997";
            trans.Amount = (decimal)-10.0;
            trans.GiftCardTransType = "Sale";
            trans.Time = DateTime.Now;

            await service.PostGiftCardTransactiondAsync(trans);
        }

        /// <summary>
        /// Pushes a notification with an empty first argument, listing business name, address, city
        /// and state, device id and phone on separate lines.
        /// </summary>
        public void GetHelp()
        {
            deviceInfo.PushNotification("", "HELP NEEDED\n" +
                App.BusinessName + "\n" +
                App.BusinessAddress + "\n" +
                App.BusinessCityState + "\nDevice: " +
                DeviceIdText + "\nPhone: " +
                App.BusinessPhone, null);
        }
         
        // Check version
        private async void CheckVersion()
        {
            // Drops the first nine characters of the response and compares the rest with the
            // installed assembly version. The view is prompted only when the two differ, and an
            // empty or null response skips the check.
            var api = new PrinozoApi<string>();

            string ver = await api.GetAsync("https://www.pos-vendor.example/api/version?appName=PRINOZOMobile");

            var installed = deviceInfo.GetExecutingAssemblyVersion();
            var publicated = string.Empty;

            if (!string.IsNullOrEmpty(ver))
            {
                publicated = ver.Substring(9);

                if (installed != publicated)
                {
                    AskVersionDownload("A new update " + ver + " is available. Do you want to download?");
                }
            }
        }

        /// <summary>
        /// Subscribes the download-result handler, then acts by terminal type. Three types only get
        /// a toast pointing to the terminal's store; all other types, including unlisted ones
        /// through default, open the download link on the main thread.
        /// </summary>
        public async Task DownloadSoftwareUpdate()
        {
            fileService.OnFileDownloaded += FileOperation_OnFileDownloaded;

            switch (App.TerminalType)
            {
                case PaymentTerminalType.Pax_A_Series:
                    deviceInfo.ShortToast("You need to download from pax store");
                    break;

                case PaymentTerminalType.Pax_A_Series_NP:
                    deviceInfo.ShortToast("You need to download from pax store");
                    break;

                case PaymentTerminalType.Pax_A_Series_EX:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.pos-vendor.example/downloads/PRINOZOStore.apk"));
                    });
                    break;

                case PaymentTerminalType.Pax_E_Series:
                    deviceInfo.ShortToast("You need to download from pax store");
                    break;

                case PaymentTerminalType.Pax_S_Series:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.pos-vendor.example/downloads/PRINOZOStore.apk"));
                    });
                    break;

                default:
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://www.pos-vendor.example/downloads/PRINOZOStore.apk"));
                    });
                    break;
            }


        }

        /// <summary>
        /// Reports the download outcome on the main thread; an unsaved file is reported as a
        /// storage-permission problem.
        /// </summary>
        private void FileOperation_OnFileDownloaded(object sender, Interfaces.DownloadEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                if (e.FileSaved)
                    deviceInfo.ShortToast("Software update successfully downloaded.");
                else
                    deviceInfo.ShortToast("Software update: Please allow app to access storage");
            });
        }

        /// <summary>
        /// Shows the authentication modal only when the app function starts with "POS", ignoring
        /// case, and the terminal is not yet authenticated.
        /// </summary>
        public void GetAuthenticated()
        {
            if (App.AppFunction.ToUpper().StartsWith("POS", StringComparison.CurrentCultureIgnoreCase) && !App.TerminalAuthenticated)
                PushModal();
        }
    }
}
