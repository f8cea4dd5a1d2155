/*
 * Backs a settings screen for device-level point-of-sale options. Values are loaded from the first
 * row of a local PrinozoDatabase table, can be replaced by an AppSettings JSON entry fetched from
 * the Settings API, and on save are copied into static App properties, the local row and that same
 * cloud entry. The constructor seeds a few flags from App and then overlays the stored row, so
 * stored values win. Many bool setters also rewrite a caption string, and picking a salon business
 * type forces TechRequired on. The Verify methods resolve typed provider and table names on the
 * server and fill the private ids that the save step checks.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BrineRex.Interfaces;
using Newtonsoft.Json;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Models;

namespace BrineRex
{
    /// <summary>
    /// Every bindable property here goes through SetProperty, and the long-running methods toggle
    /// IsBusy; both come from BaseViewModel.
    /// </summary>
    public class SettingAppViewModel : BaseViewModel
    {
        
        /// <summary>
        /// Platform service resolved in the constructor. It shows the save toast and supplies the
        /// device IP address for the printer search.
        /// </summary>
        IDeviceInfo deviceInfo;

        /// <summary>
        /// The order matters here. Both choice lists are built before ReadAppSettings because its
        /// name lookups search them. The App-seeded flags are assigned before it so that a stored
        /// row can overwrite them. With no local row, both selections stay null and only the eight
        /// App-seeded flags and their captions get values.
        /// </summary>
        public SettingAppViewModel()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            database = new PrinozoDatabase();
            // Each Name must equal the stored AppFunction text exactly, because loading selects
            // the entry with an equal, case-sensitive Name.
            AppFunctionList = new List<AppFunction>()
            {
                new AppFunction() { Name = "POS" },
                new AppFunction() { Name = "POS_ServerLess"},
                new AppFunction() { Name = "KIOSK" },
                new AppFunction() { Name = "KIOSK_OrderOnly" },
                new AppFunction() { Name = "CHECK_IN" },
            };

            // Matched the same way as the app functions. Any name containing Salon, such as
            // NativeSalon or HybridSalon, turns TechRequired on when it is selected.
            BusinessTypeList = new List<BusinessType>()
            {
                new BusinessType() { Name = "NativeRestaurant" },
                new BusinessType() { Name = "NativeQuickServiceRestaurant" },
                new BusinessType() { Name = "NativeCashRestrictRestaurant" },
                new BusinessType() { Name = "NativeSalon" },
                new BusinessType() { Name = "HybridSalon" },
            };

            FileService = DependencyService.Get<IFileOperation>();
            // OnSaveSettings validates, then writes App, the local row and the cloud entry, in
            // that order.
            SaveCommand = new Command(async () => await OnSaveSettings());

            UseWebOrder = App.UseWebOrder;
            TechRequired = App.TechRequired;
            RealtimeTechInfo = App.RealtimeTechInfo;
            CustomerRequired = App.CustomerRequired;
            ShowAllProducts = App.ShowAllProducts;
            // ReportOn is the negation of the stored off flag, so true on screen means reports are
            // enabled. Every load negates it and the save negates it back.
            ReportOn = !App.ReportFunctionOff;
            UsePOSX = App.UsePOSX;
            UseEloPaypoint = App.UseEloPaypoint;

            // Runs last so that a stored local row overrides the flags seeded from App above.
            ReadAppSettings();
        }

        /// <summary>
        /// Fetches all Settings entries and uses the first one named AppSettings, whose Value holds
        /// the JSON that OnSaveSettings uploads. Only the view model's properties change here; App
        /// and the local database stay as they were until the user saves. If no such entry exists,
        /// or its Value is null or empty, nothing changes.
        /// </summary>
        internal async Task ReadCloudAppSettings()
        {
            var settings = new List<GabsSetting>();
            var api = new PrinozoApi<List<GabsSetting>>();
            // Where plus FirstOrDefault gives null when the list has no entry named AppSettings,
            // and the guard below then skips the whole load.
            var settingApp = (await api.GetAsync("Settings")).Where(x => x.Name == "AppSettings").FirstOrDefault();
            if (settingApp != null && !string.IsNullOrEmpty(settingApp.Value))
            {
                var appSettings = JsonConvert.DeserializeObject<Models.AppSettings>(settingApp.Value);
                // A null stored name falls back to the first list entry, POS. A non-null name that
                // is absent from the list yields null instead: the match is case-sensitive, so a
                // stored "pos" leaves no selection.
                if (appSettings.AppFunction != null)
                    SelectedAppFunction = AppFunctionList.Where(x => x.Name == appSettings.AppFunction).FirstOrDefault();
                else
                    SelectedAppFunction = AppFunctionList.FirstOrDefault();

                // The business type is set before the flags. A salon type forces TechRequired
                // true, and the TechRequired assignment further down then replaces that with the
                // stored value.
                if (appSettings.BusinessType != null)
                    SelectedBusinessType = BusinessTypeList.Where(x => x.Name == appSettings.BusinessType).FirstOrDefault();
                else
                    SelectedBusinessType = BusinessTypeList.FirstOrDefault();

                ProviderNameText = appSettings.ProviderName;
                ProviderId = appSettings.ProviderId;
                TableNameText = appSettings.TableName;
                TableId = appSettings.TableId;
                // Some stored members have different names from the properties they fill.
                // UserWebOrder feeds UseWebOrder, TableRequired feeds SeatRequired,
                // UserInternalPrinter feeds InternalPrinterOn and UseLabelPrinter feeds
                // LabelPrinterOn.
                UseWebOrder = appSettings.UserWebOrder;
                TechRequired = appSettings.TechRequired;
                RealtimeTechInfo = appSettings.RealtimeTechInfo;
                ModifierRequired = appSettings.ModifierRequired;
                NonCommission = appSettings.NonCommission;
                DisplayTechSaleAmount = appSettings.DisplayTechSaleAmount;
                SeatRequired = appSettings.TableRequired;
                UseTableMapping = appSettings.UseTableMapping;
                CustomerRequired = appSettings.CustomerRequired;
                ShowAllProducts = appSettings.ShowAllProducts;
                CashiersSeeAll = appSettings.CashiersSeeAll;
                // Stored as an off flag, so it is negated on the way in.
                ReportOn = !appSettings.ReportFunctionOff;
                ReportVeryDetailed = appSettings.ReportVeryDetailed;
                UsePOSX = appSettings.UsePOSX;
                UseFrontCamera = appSettings.UseFrontCamera;
                UseEloPaypoint = appSettings.UseEloPaypoint;
                UseKitchenBeeper = appSettings.UseKitchenBeeper;
                NetworkPrinterOn = appSettings.UseNetworkPrinter;
                InternalPrinterOn = appSettings.UserInternalPrinter;
                LabelPrinterOn = appSettings.UseLabelPrinter;
                ReceiptPrinterIpText = appSettings.ReceiptPrinterIpAddress;
                BeginningCash = appSettings.BeginningCash;
                KitchenPrinterIpText = appSettings.KitchenPrinterIpAddress;
                LabelPrinterIpText = appSettings.LabelPrinterIpAddress;
                CentralizedGiftCardSystem = appSettings.CentralizedGiftCardSystem;
                CentralizedGiftCardSystemUserName = appSettings.CentralizedGiftCardSystemUserName;
                CentralizedGiftCardSystemPassword = appSettings.CentralizedGiftCardSystemPassword;
            }

        }

        /// <summary>
        /// Loads the first row from the local database into the properties. With no row, the values
        /// seeded from App in the constructor remain. It also reads StayInCategoryWhenDone, which
        /// the App seeding does not set.
        /// </summary>
        private void ReadAppSettings()
        {
            var appSetting = database.GetAllAppSettings().FirstOrDefault();
            if (appSetting != null)
            {
                // Same lookup rule as the cloud load: a null name selects the first entry, and an
                // unknown name selects nothing.
                if(appSetting.AppFunction != null)
                    SelectedAppFunction = AppFunctionList.Where(x => x.Name == appSetting.AppFunction).FirstOrDefault();
                else
                    SelectedAppFunction = AppFunctionList.FirstOrDefault();

                // Trace for a row with BusinessType NativeSalon and TechRequired false. The setter
                // first turns TechRequired on, then the assignment below sets it back to false, so
                // the stored value is what the screen shows.
                if (appSetting.BusinessType != null)
                    SelectedBusinessType = BusinessTypeList.Where(x => x.Name == appSetting.BusinessType).FirstOrDefault();
                else
                    SelectedBusinessType = BusinessTypeList.FirstOrDefault();

                ProviderNameText = appSetting.ProviderName;
                ProviderId = appSetting.ProviderId;
                TableNameText = appSetting.TableName;
                TableId = appSetting.TableId;
                UseWebOrder = appSetting.UserWebOrder;
                TechRequired = appSetting.TechRequired;
                RealtimeTechInfo = appSetting.RealtimeTechInfo;
                ModifierRequired = appSetting.ModifierRequired;
                NonCommission = appSetting.NonCommission;
                DisplayTechSaleAmount = appSetting.DisplayTechSaleAmount;
                SeatRequired = appSetting.TableRequired;
                UseTableMapping = appSetting.UseTableMapping;
                CustomerRequired = appSetting.CustomerRequired;
                StayInCategoryWhenDone = appSetting.StayInCategoryWhenDone;
                ShowAllProducts = appSetting.ShowAllProducts;
                CashiersSeeAll = appSetting.CashiersSeeAll;
                ReportOn = !appSetting.ReportFunctionOff;
                ReportVeryDetailed = appSetting.ReportVeryDetailed;
                UsePOSX = appSetting.UsePOSX;
                UseFrontCamera = appSetting.UseFrontCamera;
                UseEloPaypoint = appSetting.UseEloPaypoint;
                UseKitchenBeeper = appSetting.UseKitchenBeeper;
                NetworkPrinterOn = appSetting.UseNetworkPrinter;
                InternalPrinterOn = appSetting.UserInternalPrinter;
                LabelPrinterOn = appSetting.UseLabelPrinter;
                ReceiptPrinterIpText = appSetting.ReceiptPrinterIpAddress;
                BeginningCash = appSetting.BeginningCash;
                KitchenPrinterIpText = appSetting.KitchenPrinterIpAddress;
                LabelPrinterIpText = appSetting.LabelPrinterIpAddress;
                CentralizedGiftCardSystem = appSetting.CentralizedGiftCardSystem;
                CentralizedGiftCardSystemUserName = appSetting.CentralizedGiftCardSystemUserName;
                CentralizedGiftCardSystemPassword = appSetting.CentralizedGiftCardSystemPassword;
            }
        }

        /// <summary>
        /// Saves in a fixed order: validate, copy the properties into App, copy App into the local
        /// row and save it, then upload that row as JSON. The row is filled from App rather than
        /// from the properties, so the provider and table rules applied to App below decide what is
        /// persisted.
        /// </summary>
        private async Task OnSaveSettings()
        {
            // The guard reads the flag App already holds, which is the state before this save.
            // When it is on, an empty gift card user name or password aborts with a message before
            // IsBusy is set or anything is written.
            if (App.CentralizedGiftCardSystem)
            {
                if (string.IsNullOrEmpty(CentralizedGiftCardSystemUserName) || string.IsNullOrEmpty(CentralizedGiftCardSystemPassword))
                {
                    DisplayMessage("GC Username and/or GC Password is empty.\nSettings not saved");
                    return;
                }
            }
            IsBusy = true;

            // Name is read without a null check, so a business type and an app function must both
            // be selected before saving.
            App.BusinessType = SelectedBusinessType.Name;
            App.AppFunction = SelectedAppFunction.Name;
            // Provider values reach App only when VerifyProviderAsync has resolved an id above
            // zero. Otherwise App keeps its previous provider, and that previous provider is
            // written to the row.
            if (ProviderId > 0)
            {
                App.ProviderId = ProviderId;
                App.ProviderName = ProviderNameText;
            }
            // The table name is always copied, but a preset table needs both a verified id and a
            // non-empty name. For example, TableId 7 with an empty name stores TableId 0 and
            // PresetTable false.
            App.TableName = TableNameText;
            if (TableId > 0 && !string.IsNullOrEmpty(TableNameText))
            {
                App.TableId = TableId;
                App.PresetTable = true;
            }
            else
            {
                App.TableId = 0;
                App.PresetTable = false;
            }
            App.UseWebOrder = UseWebOrder;
            App.TechRequired = TechRequired;
            App.RealtimeTechInfo = RealtimeTechInfo;
            App.ModifierRequired = ModifierRequired;
            App.TableRequired = SeatRequired;
            App.UseTableMapping = UseTableMapping;
            App.StayInCategoryWhenDone = StayInCategoryWhenDone;
            App.NonCommission = NonCommission;
            App.DisplayTechSaleAmount = DisplayTechSaleAmount;
            App.CustomerRequired = CustomerRequired;
            App.ShowAllProducts = ShowAllProducts;
            App.CashiersSeeAll = CashiersSeeAll;
            // Converted back into the off flag that App and the stored row use.
            App.ReportFunctionOff = !ReportOn;
            App.ReportVeryDetailed = ReportVeryDetailed;
            App.UseEloPaypoint = UseEloPaypoint;
            App.UsePOSX = UsePOSX;
            App.UseFrontCamera = UseFrontCamera;
            App.UseKitchenBeeper = UseKitchenBeeper;
            App.UseNetworkPrinter = NetworkPrinterOn;
            // LabelPrinterOn is kept in App as KitchenPrintAsLabelPrinter and in the row as
            // UseLabelPrinter.
            App.KitchenPrintAsLabelPrinter = LabelPrinterOn;
            App.UseInternalPrinter = InternalPrinterOn;
            App.ReceiptPrinterIpAddress = ReceiptPrinterIpText;
            App.BeginningCash = BeginningCash;
            App.KitchenPrinterIpAddress = KitchenPrinterIpText;
            App.LabelPrinterIpAddress = LabelPrinterIpText;
            App.CentralizedGiftCardSystem = CentralizedGiftCardSystem;
            App.CentralizedGiftCardSystemUserName = CentralizedGiftCardSystemUserName;
            App.CentralizedGiftCardSystemPassword = CentralizedGiftCardSystemPassword;

            // An existing first row is updated in place, so repeated saves reuse that row instead
            // of adding new ones.
            var appSetting = database.GetAllAppSettings().FirstOrDefault();
            if (appSetting != null)
            {
                appSetting.AppFunction = App.AppFunction;
                appSetting.BusinessType = App.BusinessType;
                appSetting.ProviderId = App.ProviderId;
                appSetting.ProviderName = App.ProviderName;
                appSetting.TableId = App.TableId;
                appSetting.TableName = App.TableName;
                appSetting.TechRequired = App.TechRequired;
                appSetting.RealtimeTechInfo = App.RealtimeTechInfo;
                appSetting.ModifierRequired = App.ModifierRequired;
                appSetting.StayInCategoryWhenDone = App.StayInCategoryWhenDone;
                appSetting.NonCommission = App.NonCommission;
                appSetting.DisplayTechSaleAmount = App.DisplayTechSaleAmount;
                appSetting.CustomerRequired = App.CustomerRequired;
                appSetting.UserWebOrder = App.UseWebOrder;
                appSetting.TableRequired = App.TableRequired;
                appSetting.UseTableMapping = App.UseTableMapping;
                appSetting.ShowAllProducts = App.ShowAllProducts;
                appSetting.CashiersSeeAll = App.CashiersSeeAll;
                appSetting.ReportFunctionOff = App.ReportFunctionOff;
                appSetting.ReportVeryDetailed = App.ReportVeryDetailed;
                appSetting.UseEloPaypoint = App.UseEloPaypoint;
                appSetting.UsePOSX = App.UsePOSX;
                appSetting.UseFrontCamera = App.UseFrontCamera;
                appSetting.UseKitchenBeeper = App.UseKitchenBeeper;
                appSetting.UseLabelPrinter = App.KitchenPrintAsLabelPrinter;
                appSetting.UseNetworkPrinter = App.UseNetworkPrinter;
                appSetting.UserInternalPrinter = App.UseInternalPrinter;
                appSetting.ReceiptPrinterIpAddress = App.ReceiptPrinterIpAddress;
                appSetting.BeginningCash = App.BeginningCash;
                appSetting.KitchenPrinterIpAddress = App.KitchenPrinterIpAddress;
                appSetting.LabelPrinterIpAddress = App.LabelPrinterIpAddress;
                appSetting.CentralizedGiftCardSystem = App.CentralizedGiftCardSystem;
                appSetting.CentralizedGiftCardSystemUserName = App.CentralizedGiftCardSystemUserName;
                appSetting.CentralizedGiftCardSystemPassword = App.CentralizedGiftCardSystemPassword;
            }
            else
            {
                // With no stored row, a new one is built from the same App values.
                appSetting = new Models.AppSettings()
                {
                    AppFunction = App.AppFunction,
                    BusinessType = App.BusinessType,
                    ProviderId = App.ProviderId,
                    ProviderName = App.ProviderName,
                    TableId = App.TableId,
                    TableName = App.TableName,
                    TechRequired = App.TechRequired,
                    RealtimeTechInfo = App.RealtimeTechInfo,
                    ModifierRequired = App.ModifierRequired,
                    StayInCategoryWhenDone = App.StayInCategoryWhenDone,
                    NonCommission = App.NonCommission,
                    DisplayTechSaleAmount = App.DisplayTechSaleAmount,
                    CustomerRequired = App.CustomerRequired,
                    UserWebOrder = App.UseWebOrder,
                    TableRequired = App.TableRequired,
                    UseTableMapping = App.UseTableMapping,
                    ShowAllProducts = App.ShowAllProducts,
                    CashiersSeeAll = App.CashiersSeeAll,
                    ReportFunctionOff = App.ReportFunctionOff,
                    ReportVeryDetailed = App.ReportVeryDetailed,
                    UseEloPaypoint = App.UseEloPaypoint,
                    UsePOSX = App.UsePOSX,
                    UseFrontCamera = App.UseFrontCamera,
                    UseKitchenBeeper = App.UseKitchenBeeper,
                    UseLabelPrinter = App.KitchenPrintAsLabelPrinter,
                    UseNetworkPrinter = App.UseNetworkPrinter,
                    UserInternalPrinter = App.UseInternalPrinter,
                    ReceiptPrinterIpAddress = App.ReceiptPrinterIpAddress,
                    BeginningCash = App.BeginningCash,
                    KitchenPrinterIpAddress = App.KitchenPrinterIpAddress,
                    LabelPrinterIpAddress = App.LabelPrinterIpAddress,
                    CentralizedGiftCardSystem = App.CentralizedGiftCardSystem,
                    CentralizedGiftCardSystemUserName = App.CentralizedGiftCardSystemUserName,
                    CentralizedGiftCardSystemPassword = App.CentralizedGiftCardSystemPassword
                };
            }
            // The local save comes before the network call, so the device keeps the new settings
            // even if the upload that follows does not finish.
            database.SaveAppSetting(appSetting);
            deviceInfo.ShortToast("saving setting to the cloud...");
            // Null members are left out of the JSON. ReadCloudAppSettings deserializes this text
            // back into Models.AppSettings.
            string jsonString = JsonConvert.SerializeObject(appSetting, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });

            var settings = new List<GabsSetting>();
            // The entry name must stay AppSettings, because ReadCloudAppSettings looks it up by
            // that exact name.
            settings.Add(new GabsSetting() { Name = "AppSettings", Value = jsonString });
            var api = new PrinozoApi<List<GabsSetting>>();
            await api.PutAsync("Settings", settings);

            IsBusy = false;
            // Called with no null check, so the owning page must assign DoneLogin before a save
            // runs. IsBusy is cleared just before it.
            DoneLogin();
        }

        public Command SaveCommand { private set; get; }

        IFileOperation FileService;

        public bool CentralizedGiftCardSystem
        {
            get => centralizedGiftCardSystem;
            set => SetProperty(ref centralizedGiftCardSystem, value);
        }
        public string CentralizedGiftCardSystemUserName
        {
            get => centralizedGiftCardSystemUserName;
            set => SetProperty(ref centralizedGiftCardSystemUserName, value);
        }
        public string CentralizedGiftCardSystemPassword
        {
            get => centralizedGiftCardSystemPassword;
            set => SetProperty(ref centralizedGiftCardSystemPassword, value);
        }
        /// <summary>
        /// Callbacks supplied by the owning page. DoneLogin runs after a save and DisplayMessage
        /// shows the validation text. Neither is checked for null before it is invoked.
        /// </summary>
        public Action DoneLogin;
        public Action<string> DisplayMessage;
        public bool TechRequired
        {
            get => techRequired;
            set => SetProperty(ref techRequired, value);
        }
        public bool RealtimeTechInfo
        {
            get => realtimeTechInfo;
            set => SetProperty(ref realtimeTechInfo, value);
        }
        public bool ModifierRequired
        {
            get => modifierRequired;
            set => SetProperty(ref modifierRequired, value);
        }
        /// <summary>
        /// Backed by the field stayOnCategoryWhenDone. Only the local row load and the save set it.
        /// </summary>
        public bool StayInCategoryWhenDone
        {
            get => stayOnCategoryWhenDone; set => SetProperty(ref stayOnCategoryWhenDone, value);
        }
        public bool NonCommission
        {
            get => nonCommission; set => SetProperty(ref nonCommission, value);
        }
        public bool DisplayTechSaleAmount
        {
            get => displayTechSaleAmount; set => SetProperty(ref displayTechSaleAmount, value);
        }
        /// <summary>
        /// Named SeatRequired here but stored as TableRequired, both in App and in the settings
        /// row.
        /// </summary>
        public bool SeatRequired
        {
            get => seatRequired; set => SetProperty(ref seatRequired, value);
        }
        public bool UseTableMapping
        {
            get => useTableMapping; set => SetProperty(ref useTableMapping, value);
        }
        public bool CustomerRequired
        {
            get => customerRequired; set => SetProperty(ref customerRequired, value);
        }
        /// <summary>
        /// Each flag setter of this kind also writes the caption for its bound label. The caption
        /// is assigned every time the setter runs, whatever SetProperty does with the value, so
        /// assigning the current value still sets the caption.
        /// </summary>
        public bool ShowAllProducts
        {
            get => showAllProducts;
            set
            {
                SetProperty(ref showAllProducts, value);
                if (value)
                    ShowAllProductsText = "Employee view app";
                else
                    ShowAllProductsText = "Customer view app";
            }
        }

        /// <summary>
        /// True shows that cashiers see other cashiers' tickets; false limits them to their own
        /// tickets.
        /// </summary>
        public bool CashiersSeeAll
        {
            get => cashiersSeeAll;
            set
            {
                SetProperty(ref cashiersSeeAll, value);
                if (value)
                    CashiersSeeAllText = "Cashiers view other's tickets";
                else
                    CashiersSeeAllText = "Cashiers view only own tickets";
            }
        }

        public bool UsePOSX
        {
            get => usePOSX;
            set
            {
                SetProperty(ref usePOSX, value);
                if (value)
                    UsePOSXText = "Use POSX";
                else
                    UsePOSXText = "POSX NOT in use";
            }
        }

        /// <summary>
        /// The caption names the front camera when true and the back camera when false.
        /// </summary>
        public bool UseFrontCamera
        {
            get => useFrontCamera;
            set
            {
                SetProperty(ref useFrontCamera, value);
                if (value)
                    UseFrontCameraText = "Use FRONT camera";
                else
                    UseFrontCameraText = "Use BACK camera";
            }
        }
        public bool UseKitchenBeeper
        {
            get => useKitchenBeeper;
            set
            {
                SetProperty(ref useKitchenBeeper, value);
                if (value)
                    UseKitchenBeeperText = "Use kitchen beeper";
                else
                    UseKitchenBeeperText = "Kitchen beeper NOT in use";
            }
        }
        /// <summary>
        /// When true, the caption says the kitchen prints separate sheets. This is the flag saved
        /// as App.KitchenPrintAsLabelPrinter.
        /// </summary>
        public bool LabelPrinterOn
        {
            get => labelPrinterOn;
            set
            {
                SetProperty(ref labelPrinterOn, value);
                if (value)
                    LabelPrinterOnText = "Kitchen Prints SEPARATE Sheets";
                else
                    LabelPrinterOnText = "Kitchen Prints ONE Sheet";
            }
        }

        /// <summary>
        /// Saved to App.UseNetworkPrinter and to the row's UseNetworkPrinter.
        /// </summary>
        public bool NetworkPrinterOn
        {
            get => networkPrinterOn;
            set
            {
                SetProperty(ref networkPrinterOn, value);
                if (value)
                    NetworkPrinterOnText = "Network Printer ON";
                else
                    NetworkPrinterOnText = "Network Printer OFF";
            }
        }

        /// <summary>
        /// Keeps IsBusy true around the search so the page can show progress while printers are
        /// scanned.
        /// </summary>
        public async Task SearchPrinter()
        {
            IsBusy = true;
            await SearchPrinterAsync();
            IsBusy = false;

        }
        /// <summary>
        /// Passes the device's own IP address to PrinozoPrintService.SearchPrinters.
        /// </summary>
        async Task SearchPrinterAsync()
        {
            await PrinozoPrintService.SearchPrinters(deviceInfo.GetIPAdrress());
        }

        public bool InternalPrinterOn
        {
            get => internalPrinterOn;
            set
            {
                SetProperty(ref internalPrinterOn, value);
                if (value)
                    InternalPrinterOnText = "Internal Printer ON";
                else
                    InternalPrinterOnText = "Internal Printer OFF";
            }
        }
        public bool UseEloPaypoint
        {
            get => useEloPaypoint;
            set
            {
                SetProperty(ref useEloPaypoint, value);
                if (value)
                    UseEloPaypointText = "Use EloPaypoint";
                else
                    UseEloPaypointText = "Elo Paypoint NOT in use";
            }
        }

        /// <summary>
        /// Saved inverted as ReportFunctionOff, while the caption reads ON whenever this is true.
        /// </summary>
        public bool ReportOn
        {
            get => reportOn;
            set
            {
                SetProperty(ref reportOn, value);
                if (value)
                    ReportOnText = "Report Function ON";
                else
                    ReportOnText = "Report Function OFF";
            }
        }
        public bool ReportVeryDetailed
        {
            get => reportVeryDetailed; set => SetProperty(ref reportVeryDetailed, value);
        }
        public bool UseWebOrder
        {
            get => useWebOrder;
            set => SetProperty(ref useWebOrder, value);
        }

        /// <summary>
        /// Built once in the constructor. Both loads choose the selected item from these lists by
        /// Name, so the selection is always one of these instances or null.
        /// </summary>
        public List<AppFunction> AppFunctionList
        {
            get => appFunctionList;
            set => SetProperty(ref appFunctionList, value);
        }
        public AppFunction SelectedAppFunction
        {
            get => selectedAppFunction;
            set => SetProperty(ref selectedAppFunction, value);
        }
        public List<BusinessType> BusinessTypeList
        {
            get => businessTypeList;
            set => SetProperty(ref businessTypeList, value);
        }
        /// <summary>
        /// Any business type whose Name contains Salon, checked case-sensitively, forces
        /// TechRequired true. Choosing another type, or clearing the selection, leaves TechRequired
        /// as it was.
        /// </summary>
        public BusinessType SelectedBusinessType
        {
            get => selectedBusinessType;
            set
            {
                SetProperty(ref selectedBusinessType, value);
                if (selectedBusinessType != null && selectedBusinessType.Name.Contains("Salon"))
                    TechRequired = true;
            }
        }
        public string AppFunctionText
        {
            get => appFunctionText;
            set => SetProperty(ref appFunctionText, value);
        }
        public string ProviderNameText
        {
            get => providerNameText;
            set => SetProperty(ref providerNameText, value);
        }
        /// <summary>
        /// Private and not bindable. It is set only by VerifyProviderAsync and the two load
        /// methods, and OnSaveSettings treats zero as no verified provider.
        /// </summary>
        long ProviderId { get; set; }
        public string TableNameText
        {
            get => tableNameText;
            set => SetProperty(ref tableNameText, value);
        }
        /// <summary>
        /// Set only by VerifyTableAsync and the two loads. A value of zero, or an empty table name,
        /// makes the save clear the preset table.
        /// </summary>
        long TableId { get; set; }

        public string TechRequiredText
        {
            get => techRequiredText;
            set => SetProperty(ref techRequiredText, value);
        }
        public string SeatRequiredText
        {
            get => seatRequiredText;
            set => SetProperty(ref seatRequiredText, value);
        }
        public string ShowAllProductsText
        {   
            get => showAllProductsText;
            set => SetProperty(ref showAllProductsText, value);
        }
        public string CashiersSeeAllText
        {
            get => cashiersSeeAllText;
            set => SetProperty(ref cashiersSeeAllText, value);
        }
        public string UseEloPaypointText
        {
            get => useEloPaypointText;
            set => SetProperty(ref useEloPaypointText, value);
        }
        public string UsePOSXText
        {
            get => usePOSXText;
            set => SetProperty(ref usePOSXText, value);
        }
        public string UseFrontCameraText
        {
            get => useFrontCameraText;
            set => SetProperty(ref useFrontCameraText, value);
        }
        public string UseKitchenBeeperText
        {
            get => userKitchenBeeperText;
            set => SetProperty(ref userKitchenBeeperText, value);
        }
        public string LabelPrinterOnText
        {
            get => labelPrinterOnText;
            set => SetProperty(ref labelPrinterOnText, value);
        }
        public string InternalPrinterOnText
        {
            get => internalPrinterOnText;
            set => SetProperty(ref internalPrinterOnText, value);
        }
        public string NetworkPrinterOnText
        {
            get => networkPrinterOnText;
            set => SetProperty(ref networkPrinterOnText, value);
        }
        public string OrderOnText
        {
            get => orderOffText;
            set => SetProperty(ref orderOffText, value);
        }
        public string CheckoutOnText
        {
            get => checkoutOffText;
            set => SetProperty(ref checkoutOffText, value);
        }
        public string ReportOnText
        {
            get => reportOffText;
            set => SetProperty(ref reportOffText, value);
        }
        public string OrderAndPayText
        {
            get => orderAndPayText;
            set => SetProperty(ref orderAndPayText, value);
        }
        public string ReceiptPrinterIpText
        {
            get => receiptPrinterIpText;
            set => SetProperty(ref receiptPrinterIpText, value);
        }
        public string KitchenPrinterIpText
        {
            get => kitchenPrinterIpText;
            set => SetProperty(ref kitchenPrinterIpText, value);
        }
        /// <summary>
        /// Passed straight through to App and the stored row, with no range check.
        /// </summary>
        public decimal BeginningCash
        {
            get => beginningCash;
            set => SetProperty(ref beginningCash, value);
        }
        public string LabelPrinterIpText
        {
            get => labelPrinterIpText;
            set => SetProperty(ref labelPrinterIpText, value);
        }
        #region ALL Private Variables
        /// <summary>
        /// Local store created in the constructor. The first row from GetAllAppSettings is read,
        /// and SaveAppSetting writes it back.
        /// </summary>
        Models.PrinozoDatabase database;
        bool centralizedGiftCardSystem;
        string centralizedGiftCardSystemUserName;
        string centralizedGiftCardSystemPassword;
        bool techRequired;
        bool realtimeTechInfo;
        bool modifierRequired;
        bool stayOnCategoryWhenDone;
        bool nonCommission;
        bool displayTechSaleAmount;
        bool seatRequired;
        bool useTableMapping;
        bool customerRequired;
        bool showAllProducts;
        bool cashiersSeeAll;
        bool usePOSX;
        bool useFrontCamera;
        bool useKitchenBeeper;
        bool labelPrinterOn;
        bool networkPrinterOn;
        bool internalPrinterOn;
        bool useEloPaypoint;
        bool reportOn;
        bool reportVeryDetailed;
        bool useWebOrder;
        List<AppFunction> appFunctionList;
        AppFunction selectedAppFunction;
        List<BusinessType> businessTypeList;
        BusinessType selectedBusinessType;
        string appFunctionText;
        string providerNameText;
        string tableNameText;
        string techRequiredText;
        string seatRequiredText;
        string showAllProductsText;
        string cashiersSeeAllText;
        string useEloPaypointText;
        string usePOSXText;
        string useFrontCameraText;
        string userKitchenBeeperText;
        string labelPrinterOnText;
        string internalPrinterOnText;
        string networkPrinterOnText;
        string orderOffText;
        string checkoutOffText;
        string reportOffText;
        string orderAndPayText;
        string receiptPrinterIpText;
        string kitchenPrinterIpText;
        decimal beginningCash;
        string labelPrinterIpText;
        #endregion

        /// <summary>
        /// Resolves the typed provider name on the server. A match copies the server's id and
        /// spelling, so typed "main st" becomes "Main St". No match, or a failed request, clears
        /// the text but keeps any earlier ProviderId, which OnSaveSettings will still use.
        /// </summary>
        public async Task VerifyProviderAsync()
        {
            var provider = await GetProviderIdByNameAsync(ProviderNameText);
            if (provider != null)
            {
                ProviderId = provider.Id;
                ProviderNameText = provider.Name;
            }
            else
                ProviderNameText = string.Empty;
        }

        /// <summary>
        /// Downloads the full provider list and returns the first provider whose name matches
        /// case-insensitively, using ToLower on both sides. Any exception, including one from a
        /// null name, is caught and returned as null. IsBusy is cleared on both paths.
        /// </summary>
        public async Task<ProviderDto> GetProviderIdByNameAsync(string name)
        {
            IsBusy = true;
            try
            {
                var api = new PrinozoApi<List<ProviderDto>>();
                var result = (await api.GetAsync("providers")).Where(x => x.Name.ToLower().Equals(name.ToLower())).FirstOrDefault();
                IsBusy = false;
                return result;
            }
            catch
            {
                IsBusy = false;
                return null;
            }
        }
        /// <summary>
        /// Works like VerifyProviderAsync. On a match the name and id come from the server;
        /// otherwise the name is cleared and TableId is left unchanged.
        /// </summary>
        public async Task VerifyTableAsync()
        {
            var table = await GetTableByNameAsync(TableNameText);
            if (table != null)
            {
                TableNameText = table.Name;
                TableId = table.Id;
            }
            else
                TableNameText = string.Empty;
        }

        /// <summary>
        /// The same lookup as GetProviderIdByNameAsync, run against the tables endpoint. A null
        /// result covers both no match and any failure.
        /// </summary>
        public async Task<TableDto> GetTableByNameAsync(string name)
        {
            IsBusy = true;
            try
            {
                var api = new PrinozoApi<List<TableDto>>();
                var result = (await api.GetAsync("tables")).Where(x => x.Name.ToLower().Equals(name.ToLower())).FirstOrDefault();
                IsBusy = false;
                return result;
            }
            catch
            {
                IsBusy = false;
                return null;
            }
        }
    }
}
