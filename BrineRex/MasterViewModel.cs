/*
 * Builds the app's startup configuration from the local database into static App members. The
 * constructor reads the server connection first, because the logo choice parses the URL that read
 * stores. It then reads app settings and terminal settings. The terminal step also registers the
 * card payment implementation and builds the container. Each reader uses only the first stored row
 * and falls back to hard-coded defaults when there is none.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System.Threading.Tasks;
using BrineRex.Models;
using BrineRex.Helpers;
using BrineRex.DtoModels;

namespace BrineRex
{
    public class MasterViewModel : BaseViewModel
    {
        #region Fields
        private IDeviceInfo deviceInfo;
        private PrinozoDatabase sqliteDatabase;
        private String appLogo;
        private string businessName;
        #endregion

        public MasterViewModel()
        {
            sqliteDatabase = new PrinozoDatabase();
            deviceInfo = DependencyService.Get<IDeviceInfo>(DependencyFetchTarget.GlobalInstance);

            if (ReadServerSettings())
            {
                var url = App.ServerURL.Split(new char[] { '/' }).ToArray()[2];
                // Lowercasing makes the host match case-insensitive, and an unknown host gets the
                // default logo.
                switch (url.ToLower())
                {
                    case "partner-a.pos.example":
                        AppLogo = "CyveTo.png";
                        break;
                    case "partner-b.pos.example":
                        AppLogo = "daltarex.png";
                        break;
                    default:
                        AppLogo = "prinozo_app_logo.png";
                        break;
                }

                // A null or empty stored business name falls back to the default title and name.
                if (!string.IsNullOrEmpty(App.BusinessName)) //Server connection details
                {
                    Title = App.BusinessName;
                    BusinessName = App.BusinessName;
                }
                else
                {
                    Title = "PRINOZO® Store"; //default business name.
                    BusinessName = "PRINOZO® Store";
                }
            }
            else
            {
                // With no server row, the logo and name use the same defaults as an unknown host.
                AppLogo = "prinozo_app_logo.png";
                Title = "PRINOZO® Store"; //default business name.
                BusinessName = "PRINOZO® Store";
            }
            ReadAppSettings();
            ReadTerminalSettings();
            
        }

        #region Methods
        bool ReadServerSettings()
        {
            // DeviceId is set whether or not a server row exists. The null-conditional stops a
            // null identifier from throwing at ToUpper, and the result goes to GetFormatted either
            // way.
            App.DeviceId = (deviceInfo.GetUniqueIdentifier()?.ToUpper()).GetFormatted();

            //-- Server Connection Details
            var server = sqliteDatabase.GetAllServerConnections().FirstOrDefault();
            if (server != null)
            {
                // Only the first connection row is copied. Any further rows are ignored.
                App.BusinessName = server.BusinessName;
                App.BusinessAddress = server.BusinessAddress;
                App.BusinessCityState = server.BusinessCityState;
                App.BusinessPhone = server.BusinessPhone;
                App.PromoMessage = server.PromoMessage;
                App.ServerURL = server.ApiServerUrl;
                // The token is the Base64 of the UTF-8 "user:password" pair, the form HTTP Basic
                // authentication uses. For user "a" and password "b", "a:b" becomes "YTpi". A null
                // user name or password joins as an empty string.
                App.Token = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(server.UserName + ":" + server.Password));
                App.UserName = server.UserName;
                // The terminal user is replaced with a fresh empty object each time settings are
                // read.
                App.TerminalUser = new DeviceUserDto();

                return true;
            }

            return false;
        }

        void ReadTerminalSettings()
        {
            //-- Terminal Settings
            var settings = sqliteDatabase.GetAllTerminalConnections().FirstOrDefault();
            // A stored row is copied field by field. Otherwise the else branch supplies fixed
            // defaults.
            if (settings != null)
            {
                App.IntegratedPaymentMode = settings.IntegratedTerminalMode;

                App.CustomerInterface = settings.CustomerInterface;
                App.FrontScreenSignature = settings.FrontScreenSignature;
                App.OnScreenSignature = settings.OnScreenSignature;

                App.AskCashBack = settings.AskCashBack;
                App.AskTip = settings.AskTip;
                App.ShowTipRecommendation = settings.ShowTipRecommendation;
                App.Tip1 = settings.Tip1;
                App.Tip2 = settings.Tip2;
                App.Tip3 = settings.Tip3;
                App.Tip4 = settings.Tip4;

                // Maps the stored type name to the enum by exact, case-sensitive match. A null or
                // unrecognised name takes the default case. That default type differs from the one
                // the else branch uses when no row exists at all.
                switch (settings.TerminalType)
                {
                    case "Pax_A_Series":
                        App.TerminalType = PaymentTerminalType.Pax_A_Series;
                        break;
                    case "Pax_A_Series_NP":
                        App.TerminalType = PaymentTerminalType.Pax_A_Series_NP;
                        break;
                    case "Pax_A_Series_EX":
                        App.TerminalType = PaymentTerminalType.Pax_A_Series_EX;
                        break;
                    case "Pax_E_Series":
                        App.TerminalType = PaymentTerminalType.Pax_E_Series;
                        break;
                    case "Pax_S_Series":
                        App.TerminalType = PaymentTerminalType.Pax_S_Series;
                        break;
                    case "Pax_S_Series_WP":
                        App.TerminalType = PaymentTerminalType.Pax_S_Series_WP;
                        break;
                    case "Pax_AR_Series":
                        App.TerminalType = PaymentTerminalType.Pax_AR_Series;
                        break;
                    case "Dejavoo_Vega":
                        App.TerminalType = PaymentTerminalType.Dejavoo_Vega;
                        break;
                    case "Dejavoo_P_Series":
                        App.TerminalType = PaymentTerminalType.Dejavoo_P_Series;
                        break;
                    default:
                        App.TerminalType = PaymentTerminalType.Pax_S_Series;
                        break;
                }

                App.TerminalIpAddress = settings.TerminalIP;
                App.TerminalPort = settings.TerminalPort;

                App.TerminalSerialNo = settings.TerminalSerialNo;
                App.TerminalAuthKey = settings.TerminalAuthKey;

                App.InsertCardWarning = settings.InsertCardWarning;

                App.PriceOnKitchen = settings.PriceOnKitchen;
                App.AutoPrintCashReceipt = settings.AutoPrintCashReceipt;
                App.PrintPRINOZOMerchantReceipt = settings.PrintPRINOZOMerchantReceipt;
                App.PrintTechReceipt = settings.PrintTechReceipt;

                App.TerminalName = settings.TerminalName;

                App.ReceiptCopies = settings.ReceiptCopies;

                App.DueAmountReadOnly = settings.DueAmountReadOnly;
                App.UseCloudSms = settings.UseCloudSms;
                App.UsePhoneSms = settings.UsePhoneSms;
            }
            else
            {
                // Defaults for a device with no terminal row: a loopback address on port 10009,
                // and tip presets as decimals 0.15 to 0.30. The serial number and auth key are not
                // assigned here, so they keep whatever App already holds.
                App.IntegratedPaymentMode = true;

                App.CustomerInterface = false;
                App.FrontScreenSignature = false;
                App.OnScreenSignature = true;

                App.AskTip = true;
                App.ShowTipRecommendation = true;
                App.Tip1 = 0.15m;
                App.Tip2 = 0.20m;
                App.Tip3 = 0.25m;
                App.Tip4 = 0.30m;
                App.AskCashBack = false;

                App.TerminalType = BrineRex.Payment.PaymentTerminalType.Pax_A_Series_EX;
                App.TerminalIpAddress = "127.0.0.1";
                App.TerminalPort = 10009;
                App.InsertCardWarning = false;
                App.PriceOnKitchen = false;
                App.AutoPrintCashReceipt = true;
                App.PrintPRINOZOMerchantReceipt = true;
                App.TerminalName = "TER1";
                App.PrintTechReceipt = true;
                App.ReceiptCopies = 1;
                App.DueAmountReadOnly = false;
                App.UseCloudSms = false;
                App.UsePhoneSms = false;
            }


            // Runs on both paths, after TerminalType has its final value. Several terminal types
            // share one implementation, and a type without its own case here gets the default
            // registration.
            try
            {
                switch (App.TerminalType)
                {
                    case PaymentTerminalType.Pax_A_Series:
                        App.RegisterType<ICardPayment, Poslink>();
                        break;
                    case PaymentTerminalType.Pax_A_Series_NP:
                        App.RegisterType<ICardPayment, Poslink>();
                        break;
                    case PaymentTerminalType.Pax_A_Series_EX:
                        App.RegisterType<ICardPayment, Pax>();
                        break;
                    case PaymentTerminalType.Pax_S_Series:
                        App.RegisterType<ICardPayment, Pax>();
                        break;
                    case PaymentTerminalType.Pax_S_Series_WP:
                        App.RegisterType<ICardPayment, Pax>();
                        break;
                    case PaymentTerminalType.Pax_E_Series:
                        App.RegisterType<ICardPayment, Poslink>();
                        break;
                    case PaymentTerminalType.Dejavoo_Vega:
                        App.RegisterType<ICardPayment, Payment.SPin.SPInPaymentService>();
                        break;
                    case PaymentTerminalType.Dejavoo_P_Series:
                        App.RegisterType<ICardPayment, Payment.SPin.SPInPaymentService>();
                        break;
                    default:
                        App.RegisterType<ICardPayment, Pax>();
                        break;
                }

                // The container must be built after registration so the ICardPayment mapping is in
                // it. A null container only shows a toast, and startup continues.
                App.BuildContainer();

                if (App.IoCContainer == null)
                {
                    deviceInfo.LongToast("Unable to initiate payment service container");
                }
            }
            catch (Exception ex)
            {
                // Any exception from registration or the container build shows the message and
                // then asks the device to close the app.
                deviceInfo.LongToast(ex.Message + " : App will close in 10 seconds to prevent data loss");
                Task.Delay(10000);
                deviceInfo.CloseApp();
            }

        }

        void ReadAppSettings()
        {
            //-- App Settings
            var app = sqliteDatabase.GetAllAppSettings().FirstOrDefault();
            // Only the first app settings row is used.
            if (app != null)
            {
                // A missing business type is filled in on the in-memory row before copying.
                // Nothing here saves it back.
                if (app.BusinessType == null)
                    app.BusinessType = "NativeRestaurant";

                App.AppFunction = app.AppFunction;
                App.BusinessType = app.BusinessType;
                App.ProviderId = app.ProviderId;
                App.ProviderName = app.ProviderName;
                App.TableId = app.TableId;
                App.TableName = app.TableName;
                // A positive stored table id marks the table as preset. Zero or a negative id
                // clears the flag.
                if (app.TableId > 0)
                    App.PresetTable = true;
                else
                    App.PresetTable = false;
                App.UseWebOrder = app.UserWebOrder;
                App.TechRequired = app.TechRequired;
                App.RealtimeTechInfo = app.RealtimeTechInfo;
                App.ModifierRequired = app.ModifierRequired;
                App.NonCommission = app.NonCommission;
                App.DisplayTechSaleAmount = app.DisplayTechSaleAmount;
                App.TableRequired = app.TableRequired;
                App.UseTableMapping = app.UseTableMapping;
                App.CustomerRequired = app.CustomerRequired;
                App.StayInCategoryWhenDone = app.StayInCategoryWhenDone;
                App.ShowAllProducts = app.ShowAllProducts;
                App.CashiersSeeAll = app.CashiersSeeAll;
                App.ReportFunctionOff = app.ReportFunctionOff;
                App.ReportVeryDetailed = app.ReportVeryDetailed;
                App.UseEloPaypoint = app.UseEloPaypoint;
                App.UsePOSX = app.UsePOSX;
                App.UseFrontCamera = app.UseFrontCamera;

                App.UseKitchenBeeper = app.UseKitchenBeeper;
                // The kitchen print mode comes from the row's label printer flag.
                App.KitchenPrintAsLabelPrinter = app.UseLabelPrinter;

                App.UseNetworkPrinter = app.UseNetworkPrinter;
                App.UseInternalPrinter = app.UserInternalPrinter;
                App.ReceiptPrinterIpAddress = app.ReceiptPrinterIpAddress;
                App.BeginningCash = app.BeginningCash;
                App.KitchenPrinterIpAddress = app.KitchenPrinterIpAddress;
                App.LabelPrinterIpAddress = app.LabelPrinterIpAddress;
                App.CentralizedGiftCardSystem = app.CentralizedGiftCardSystem;
                App.CentralizedGiftCardSystemUserName = app.CentralizedGiftCardSystemUserName;
                App.CentralizedGiftCardSystemPassword = app.CentralizedGiftCardSystemPassword;
            }
            else
            {
                // Defaults when no app settings row exists. UseWebOrder and PresetTable are not
                // assigned here and keep their current values.
                App.AppFunction = "POS";
                App.BusinessType = "NativeRestaurant";
                App.ProviderId = 0;
                App.ProviderName = string.Empty;
                App.TableId = 0;
                App.TableName = string.Empty;
                App.TechRequired = false;
                App.RealtimeTechInfo = false;
                App.ModifierRequired = true;
                App.StayInCategoryWhenDone = false;
                App.NonCommission = false;
                App.DisplayTechSaleAmount = false;
                App.TableRequired = false;
                App.UseTableMapping = false;
                App.CustomerRequired = false;
                App.ShowAllProducts = true;
                App.CashiersSeeAll = true;
                App.ReportFunctionOff = true;
                App.ReportVeryDetailed = false;
                App.UseEloPaypoint = false;
                App.UsePOSX = false;
                App.UseFrontCamera = false;

                App.UseKitchenBeeper = false;
                App.UseNetworkPrinter = true;
                App.KitchenPrintAsLabelPrinter = false;
                App.UseInternalPrinter = false;
                App.ReceiptPrinterIpAddress = string.Empty;
                App.BeginningCash = 0;
                App.KitchenPrinterIpAddress = string.Empty;
                App.LabelPrinterIpAddress = string.Empty;
                App.CentralizedGiftCardSystem = false;
                App.CentralizedGiftCardSystemUserName = string.Empty;
                App.CentralizedGiftCardSystemPassword = string.Empty;
            }

            // Only the row branch can leave AppFunction null, since the defaults already set it. A
            // stored null is turned into the same fallback.
            if (App.AppFunction == null)
            {
                App.AppFunction = "POS";
            }
        }

        #endregion

        #region Properties     
        /// <summary>
        /// The image file name chosen in the constructor from the server host.
        /// </summary>
        public string AppLogo
        {
            get { return appLogo; }
            set { SetProperty(ref appLogo, value); }
        }

        public string BusinessName
        {
            get { return businessName; }
            set { SetProperty(ref businessName, value); }
        }

        #endregion

    }
}
