/*
 * Backs a terminal settings screen. The constructor builds a fixed list of payment terminal types
 * and copies the current values from App into bindable properties; SaveCommand stays disabled
 * until a type, an IP and a port above zero are present. Saving writes the connection values to
 * App, rebuilds the IoC container with an ICardPayment implementation chosen by terminal type, and
 * connects or initializes it, which may yield a serial number. It then copies every setting into
 * App and into the first TerminalConnection row of the database, and reports the outcome through
 * SaveSettingsDone. Tips are held as percentages here and as fractions in App and the database.
 */
using Autofac;
using BrineRex.Models;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class SettingTerminalViewModel : BaseViewModel
    {
        /// <summary>
        /// Receives the result text at the end of every save, on success or failure; it is invoked
        /// without a null check, so the view must assign it before the save command can run.
        /// </summary>
        public Action<string> SaveSettingsDone;
        public Action<string> DisplayMessage;
        /// <summary>
        /// Used only during save, to fetch the existing TerminalConnection row and write it back,
        /// or to add a new one.
        /// </summary>
        PrinozoDatabase database;
        /// <summary>
        /// Platform service resolved through DependencyService; here it only shows long toasts for
        /// resolve failures and exceptions.
        /// </summary>
        Interfaces.IDeviceInfo deviceInfo;
        public SettingTerminalViewModel()
        {
            Title = "TERMINAL SETTINGS";
            database = new PrinozoDatabase();
            deviceInfo = DependencyService.Get<Interfaces.IDeviceInfo>();
            // CanSaveSettings gates the command, and the property setters call ChangeCanExecute so
            // the button state follows edits.
            SaveCommand = new Command(OnSaveSettings, CanSaveSettings);
            // ReadSettings matches App.TerminalType against these entries, so a stored type
            // missing from this list leaves SelectedTerminalType null and keeps saving disabled.
            TerminalTypeList = new List<TerminalType>
            {
                new TerminalType { Name = PaymentTerminalType.Dejavoo_Vega },
                new TerminalType { Name = PaymentTerminalType.Dejavoo_P_Series },
                new TerminalType { Name = PaymentTerminalType.Pax_S_Series },
                new TerminalType { Name = PaymentTerminalType.Pax_S_Series_WP },
                new TerminalType { Name = PaymentTerminalType.Pax_A_Series },
                new TerminalType { Name = PaymentTerminalType.Pax_A_Series_NP },
                new TerminalType { Name = PaymentTerminalType.Pax_A_Series_EX },
                new TerminalType { Name = PaymentTerminalType.Pax_E_Series },
                new TerminalType { Name = PaymentTerminalType.Pax_AR_Series }
            };

            // Must run after SaveCommand and TerminalTypeList are created: most setters call
            // SaveCommand.ChangeCanExecute, and the type lookup reads TerminalTypeList, so either
            // one being null would throw here.
            ReadSettings();

            // Re-evaluates once after all values are loaded, so the initial button state reflects
            // the stored settings.
            SaveCommand.ChangeCanExecute();
        }

        bool CanSaveSettings(object arg)
        {
            return SelectedTerminalType != null && !string.IsNullOrEmpty(TerminalIp) && TerminalPort > 0;
        }

        void ReadSettings()
        {
            IntegratedTerm = App.IntegratedPaymentMode;
            CustomerInterface = App.CustomerInterface;
            FrontScreenSignature = App.FrontScreenSignature;
            OnScreenSignature = App.OnScreenSignature;
            AskCashBack = App.AskCashBack;
            AskTip = App.AskTip;
            ShowTipRecommendation = App.ShowTipRecommendation;
            // App keeps tips as fractions, and the screen shows them as percentages rounded to two
            // places, so 0.1234 becomes 12.34.
            Tip1 = Math.Round(App.Tip1 * 100,2);
            Tip2 = Math.Round(App.Tip2 * 100, 2);
            Tip3 = Math.Round(App.Tip3 * 100, 2);
            Tip4 = Math.Round(App.Tip4 * 100, 2);
            // FirstOrDefault yields null when no entry has the stored name; the type setter still
            // runs and may fill in a default port.
            SelectedTerminalType = TerminalTypeList.Where(x => x.Name == App.TerminalType).FirstOrDefault();
            // The port is read after the type, so the 10009 default that the type setter puts into
            // an empty port is replaced by App.TerminalPort, even when that value is 0.
            TerminalIp = App.TerminalIpAddress;
            TerminalPort = App.TerminalPort;
            TerminalAuthKey = App.TerminalAuthKey;
            TerminalSerialNo = App.TerminalSerialNo;
            InsertCardWarning = App.InsertCardWarning;
            AutoPrintCashReceipt = App.AutoPrintCashReceipt;
            StopCreditCardTermPrint = App.StopCreditCardTermPrint;
            PrintPRINOZOMerchantReceipt = App.PrintPRINOZOMerchantReceipt;
            TerminalName = App.TerminalName;
            PrintTechReceipt = App.PrintTechReceipt;
            ReceiptCopies = App.ReceiptCopies;
            PriceOnKitchen = App.PriceOnKitchen;
            DueAmountReadOnly = App.DueAmountReadOnly;
            UseCloudSms = App.UseCloudSms;
            UsePhoneSms = App.UsePhoneSms;
        }

        /// <summary>
        /// Runs from SaveCommand and dereferences SelectedTerminalType without a check, relying on
        /// CanSaveSettings to keep the command disabled while no type is selected. The four
        /// connection values are written to App before the try block, so they stay changed even if
        /// a later step throws.
        /// </summary>
        async void OnSaveSettings(object obj)
        {
            IsBusy = true;
            App.TerminalType = SelectedTerminalType.Name;
            App.TerminalIpAddress = TerminalIp;
            App.TerminalPort = TerminalPort;
            App.TerminalAuthKey = TerminalAuthKey;
            try {
                // The ICardPayment registration is made between resetting and building, so the
                // container built next resolves to the implementation chosen for this terminal
                // type.
                App.ResetBuildContainer();
                // Pax_A_Series, Pax_A_Series_NP and Pax_E_Series map to Poslink. Pax_A_Series_EX,
                // the two S series types, Pax_AR_Series and any other value map to Pax. Both
                // Dejavoo types map to SPInPaymentService.
                switch (SelectedTerminalType.Name)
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
                    case PaymentTerminalType.Pax_AR_Series:
                        App.RegisterType<ICardPayment, Pax>();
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
                
                //register interface
                App.BuildContainer();
                var paymentService = App.IoCContainer.Resolve<ICardPayment>();
                // When nothing is resolved, only a toast is shown; the save continues with the
                // current TerminalSerialNo unchanged.
                if (paymentService == null)
                {
                    deviceInfo.LongToast("unable to resolve payment service");
                }
                else
                {
                    // Waits half a second before contacting the newly resolved service.
                    await Task.Delay(500);
                    // Poslink types only get SetComm, over AIDL for the A and A_NP series and over
                    // USB for the E series, so their serial number is left as is. Pax types call
                    // InitAsync and take its return value as the serial number. Dejavoo types
                    // store the IP as the serial number, and the default case calls InitAsync but
                    // discards its result.
                    switch (SelectedTerminalType.Name)
                    {
                        case PaymentTerminalType.Pax_A_Series:
                            await paymentService.SetComm(TerminalIp, TerminalPort, CommType.AIDL, "");
                            break;
                        case PaymentTerminalType.Pax_A_Series_NP:
                            await paymentService.SetComm(TerminalIp, TerminalPort, CommType.AIDL, "");
                            break;
                        case PaymentTerminalType.Pax_A_Series_EX:
                            TerminalSerialNo = await paymentService.InitAsync(TerminalIp, TerminalPort, "");
                            break; 
                        case PaymentTerminalType.Pax_S_Series:
                            TerminalSerialNo = await paymentService.InitAsync(TerminalIp, TerminalPort, "");
                            break;
                        case PaymentTerminalType.Pax_S_Series_WP:
                            TerminalSerialNo = await paymentService.InitAsync(TerminalIp, TerminalPort, "");
                            break;
                        case PaymentTerminalType.Pax_E_Series:
                            await paymentService.SetComm(TerminalIp, TerminalPort, CommType.USB, "");
                            break;
                        case PaymentTerminalType.Pax_AR_Series:
                            TerminalSerialNo = await paymentService.InitAsync(TerminalIp, TerminalPort,"");
                            break;
                        case PaymentTerminalType.Dejavoo_Vega:
                            TerminalSerialNo = TerminalIp;
                            break;
                        case PaymentTerminalType.Dejavoo_P_Series:
                            TerminalSerialNo = TerminalIp;
                            break;
                        default:
                            await paymentService.InitAsync(TerminalIp, TerminalPort, "");
                            break;
                    }
                }
                
                // Runs after the connection step, so a serial number obtained above is included in
                // what App and the database receive.
                App.IntegratedPaymentMode = IntegratedTerm;
                App.CustomerInterface = CustomerInterface;
                App.FrontScreenSignature = FrontScreenSignature;
                App.OnScreenSignature = OnScreenSignature;
                App.AskCashBack = AskCashBack;
                App.AskTip = AskTip;
                App.ShowTipRecommendation = ShowTipRecommendation;
                // The percentage is turned back into a fraction without rounding, matching the
                // value stored in the database, so 12.5 becomes 0.125.
                App.Tip1 = Tip1 / 100;
                App.Tip2 = Tip2 / 100;
                App.Tip3 = Tip3 / 100;
                App.Tip4 = Tip4 / 100;
                App.AskCashBack = AskCashBack;
                App.TerminalSerialNo = TerminalSerialNo;
                App.InsertCardWarning = InsertCardWarning;
                App.PriceOnKitchen = PriceOnKitchen;
                App.AutoPrintCashReceipt = AutoPrintCashReceipt;
                App.StopCreditCardTermPrint = StopCreditCardTermPrint;
                App.PrintPRINOZOMerchantReceipt = PrintPRINOZOMerchantReceipt;
                App.TerminalName = TerminalName;
                App.PrintTechReceipt = PrintTechReceipt;
                App.ReceiptCopies = ReceiptCopies;
                App.DueAmountReadOnly = DueAmountReadOnly;
                App.UseCloudSms = UseCloudSms;
                App.UsePhoneSms = UsePhoneSms;
                //save to database
                var entity = database.GetAllTerminalConnections().FirstOrDefault();
                if (entity != null)
                {
                    entity.IntegratedTerminalMode = IntegratedTerm;
                    entity.CustomerInterface = CustomerInterface;
                    entity.FrontScreenSignature = FrontScreenSignature;
                    entity.OnScreenSignature = OnScreenSignature;
                    entity.AskCashBack = AskCashBack;
                    entity.AskTip = AskTip;
                    entity.ShowTipRecommendation = ShowTipRecommendation;
                    // Same conversion as for App, so the database holds fractions: 18 becomes
                    // 0.18.
                    entity.Tip1 = Tip1 / 100;
                    entity.Tip2 = Tip2 / 100;
                    entity.Tip3 = Tip3 / 100;
                    entity.Tip4 = Tip4 / 100;
                    // The terminal type is persisted as the text of its name rather than as the
                    // value itself.
                    entity.TerminalType = SelectedTerminalType.Name.ToString();
                    entity.TerminalIP = TerminalIp;
                    entity.TerminalPort = TerminalPort;
                    entity.TerminalAuthKey = TerminalAuthKey;
                    entity.TerminalSerialNo = TerminalSerialNo;
                    entity.InsertCardWarning = InsertCardWarning;
                    entity.PriceOnKitchen = PriceOnKitchen;
                    entity.AutoPrintCashReceipt = AutoPrintCashReceipt;
                    entity.StopCreditCardTermPrint = StopCreditCardTermPrint;
                    entity.PrintPRINOZOMerchantReceipt = PrintPRINOZOMerchantReceipt;
                    entity.TerminalName = TerminalName;
                    entity.PrintTechReceipt = PrintTechReceipt;
                    entity.ReceiptCopies = ReceiptCopies;
                    entity.DueAmountReadOnly = DueAmountReadOnly;
                    entity.UseCloudSms = UseCloudSms;
                    entity.UsePhoneSms = UsePhoneSms;
                }
                else
                {
                    entity = new TerminalConnection
                    {
                        IntegratedTerminalMode = IntegratedTerm,
                        CustomerInterface = CustomerInterface,
                        FrontScreenSignature = FrontScreenSignature,
                        OnScreenSignature = OnScreenSignature,
                        AskTip = AskTip,
                        ShowTipRecommendation = ShowTipRecommendation,
                        Tip1 = Tip1 / 100,
                        Tip2 = Tip2 / 100,
                        Tip3 = Tip3 / 100,
                        Tip4 = Tip4 / 100,
                        AskCashBack = AskCashBack,
                        TerminalType = SelectedTerminalType.Name.ToString(),
                        TerminalIP = TerminalIp,
                        TerminalPort = TerminalPort,
                        TerminalAuthKey = TerminalAuthKey,
                        TerminalSerialNo = TerminalSerialNo,
                        InsertCardWarning = InsertCardWarning,
                        PriceOnKitchen = PriceOnKitchen,
                        AutoPrintCashReceipt = AutoPrintCashReceipt,
                        StopCreditCardTermPrint = StopCreditCardTermPrint,
                        PrintPRINOZOMerchantReceipt = PrintPRINOZOMerchantReceipt,
                        TerminalName = TerminalName,
                        PrintTechReceipt = PrintTechReceipt,
                        ReceiptCopies = ReceiptCopies,
                        DueAmountReadOnly = DueAmountReadOnly,
                        UseCloudSms = UseCloudSms,
                        UsePhoneSms = UsePhoneSms
                    };
                }
                // The same call stores both an updated existing row and a newly created one.
                database.SaveTerminalConnection(entity);


				// The name check matches both Pax_S_Series and Pax_S_Series_WP, since
				// "Pax_S_Series_WP" contains "Pax_S_Series", and Pax_A_Series_EX is added
				// explicitly. Only these types report the serial number; all others, including
				// Pax_AR_Series, get the plain saved message.
				if (App.TerminalType.ToString().Contains("Pax_S_Series") || App.TerminalType == PaymentTerminalType.Pax_A_Series_EX)
				{
					// Null or empty means InitAsync returned no serial number, or the resolve step
					// failed and no earlier value was stored. The settings have already been saved
					// at this point either way.
					if (string.IsNullOrEmpty(App.TerminalSerialNo))
					{
						SaveSettingsDone.Invoke("Couldn't get terminal S/N. Please check terminal IP and try again.");
					}
					else
					{
						SaveSettingsDone.Invoke("Terminal S/N: " + App.TerminalSerialNo);
					}
				}
				else
				{
                    SaveSettingsDone.Invoke("Setting saved.");
				}
			}
			catch (Exception ex)
			{
				// Any failure from container building, connection or database work ends here.
				// Values already copied to App stay changed, and the database row may not have
				// been written.
				deviceInfo.LongToast(ex.Message);
                SaveSettingsDone.Invoke("Error: " + ex.Message + ".");
			}
			
			// Reached after both the success path and the catch, so the busy state is cleared in
			// either case.
			IsBusy = false;
		}
        #region property
        public Command SaveCommand { get; private set; }

        /// <summary>
        /// IP and port feed CanSaveSettings, so changing either one re-evaluates the command.
        /// </summary>
        public string TerminalIp { get => terminalIp; set { SetProperty(ref terminalIp, value); SaveCommand.ChangeCanExecute(); } }
        private string terminalIp;

        public int TerminalPort { get => terminalPort; set { SetProperty(ref terminalPort, value); SaveCommand.ChangeCanExecute(); } }
        private int terminalPort;

        public string TerminalAuthKey { get => terminalAuthKey; set { SetProperty(ref terminalAuthKey, value);SaveCommand.ChangeCanExecute(); } }
        private string terminalAuthKey;

        public string TerminalSerialNo { get => terminalSerialNo; set { SetProperty(ref terminalSerialNo, value); SaveCommand.ChangeCanExecute(); } }
        private string terminalSerialNo;

        public string TerminalPassword { get => terminalPassword; set { SetProperty(ref terminalPassword, value); SaveCommand.ChangeCanExecute(); } }
        private string terminalPassword;

        /// <summary>
        /// Keeps IntegratedTerminalText in step with the flag: true shows "Integrated Mode", false
        /// shows "Stand-alone Mode".
        /// </summary>
        public bool IntegratedTerm
        {
            get => integratedTerm; set
            {
                SetProperty(ref integratedTerm, value);
                if (integratedTerm)
                {
                    IntegratedTerminalText = "Integrated Mode";
                }
                else
                {
                    IntegratedTerminalText = "Stand-alone Mode";
                }
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool integratedTerm;

        /// <summary>
        /// Keeps CustomerInterfaceText in step: true shows customer mode text, false shows cashier
        /// mode text.
        /// </summary>
        public bool CustomerInterface
        {
            get => customerInterface; set
            {
                SetProperty(ref customerInterface, value);
                if (customerInterface)
                {
                    CustomerInterfaceText = "Customer interface mode";
                }
                else
                {
                    CustomerInterfaceText = "Cashier interface mode";
                }
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool customerInterface;

        public bool OnScreenSignature
        {
            get => onScreenSignature; set
            {
                SetProperty(ref onScreenSignature, value);
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool onScreenSignature;

        public bool FrontScreenSignature
        {
            get => frontScreenSignature; set
            {
                SetProperty(ref frontScreenSignature, value);
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool frontScreenSignature;

        public bool InsertCardWarning
        {
            get => insertCardWarning; set
            {
                SetProperty(ref insertCardWarning, value);
            }
        }
        private bool insertCardWarning;

		public bool UseCloudSms
		{
			get => useCloudSms; set
			{
				SetProperty(ref useCloudSms, value);
			}
		}
		private bool useCloudSms;

		public bool UsePhoneSms
		{
			get => usePhoneSms; set
			{
				SetProperty(ref usePhoneSms, value);
			}
		}
		private bool usePhoneSms;

		/// <summary>
		/// Sets AskTipText to the matching label each time the flag changes.
		/// </summary>
		public bool AskTip
        {
            get => askTip; set
            {
                SetProperty(ref askTip, value);
                if (askTip)
                {
                    AskTipText = "Ask tip";
                }
                else
                {
                    AskTipText = "DO NOT ask tip";
                }
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool askTip;

        /// <summary>
        /// Percentage as shown on screen, for example 15 for 15 percent; OnSaveSettings divides by
        /// 100 before storing.
        /// </summary>
        public decimal Tip1
        {
            get => tip1; set
            {
                SetProperty(ref tip1, value);
            }
        }
        private decimal tip1;

        public decimal Tip2
        {
            get => tip2; set
            {
                SetProperty(ref tip2, value);
            }
        }
        private decimal tip2;

        public decimal Tip3
        {
            get => tip3; set
            {
                SetProperty(ref tip3, value);
            }
        }
        private decimal tip3;

        public decimal Tip4
        {
            get => tip4; set
            {
                SetProperty(ref tip4, value);
            }
        }
        private decimal tip4;

        public bool ShowTipRecommendation
        {
            get => showTipRecommendation; set
            {
                SetProperty(ref showTipRecommendation, value);
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool showTipRecommendation;

        /// <summary>
        /// Sets AskCashBackText to the matching label each time the flag changes.
        /// </summary>
        public bool AskCashBack
        {
            get => askCashBack; set
            {
                SetProperty(ref askCashBack, value);
                if (askCashBack)
                {
                    AskCashBackText = "Ask cash back";
                }
                else
                {
                    AskCashBackText = "DO NOT ask cash back";
                }
                SaveCommand.ChangeCanExecute();
            }
        }
        private bool askCashBack;

        public string IntegratedTerminalText { get => integratedTerminalText; set { SetProperty(ref integratedTerminalText, value); SaveCommand.ChangeCanExecute(); } }
        private string integratedTerminalText;

        public string CustomerInterfaceText { get => customerInterfaceText; set { SetProperty(ref customerInterfaceText, value); SaveCommand.ChangeCanExecute(); } }
        private string customerInterfaceText;

        public string AskTipText { get => askTipText; set { SetProperty(ref askTipText, value); SaveCommand.ChangeCanExecute(); } }
        private string askTipText;

        public bool AutoPrintCashReceipt { get => autoPrintCashReceipt; set { SetProperty(ref autoPrintCashReceipt, value); } }
        private bool autoPrintCashReceipt;

        public bool StopCreditCardTermPrint { get => stopCreditCardTermPrint; set { SetProperty(ref stopCreditCardTermPrint, value); } }
        private bool stopCreditCardTermPrint;

        public bool PrintPRINOZOMerchantReceipt { get => printPRINOZOMerchantReceipt; set { SetProperty(ref printPRINOZOMerchantReceipt, value); } }
        private bool printPRINOZOMerchantReceipt;

        public bool PrintTechReceipt { get => printTechReceipt; set { SetProperty(ref printTechReceipt, value); } }
        private bool printTechReceipt;

        public string TerminalName { get => terminalName; set { SetProperty(ref terminalName, value); } }
        private string terminalName;

        /// <summary>
        /// Copied straight to App and the database with no range check in this class.
        /// </summary>
        public int ReceiptCopies { get => receiptCopies; set { SetProperty(ref receiptCopies,value); } }
        private int receiptCopies;

        public bool PriceOnKitchen { get => priceOnKitchen; set { SetProperty(ref priceOnKitchen, value); } }
        private bool priceOnKitchen;

        public bool DueAmountReadOnly { get => dueAmountReadOnly; set { SetProperty(ref dueAmountReadOnly, value); } }
        private bool dueAmountReadOnly;

        public string AskCashBackText
        {
            get => askCashBackText; set
            {
                SetProperty(ref askCashBackText, value);
                SaveCommand.ChangeCanExecute();
            }
        }
        private string askCashBackText;

        /// <summary>
        /// Filled once in the constructor; ReadSettings looks up the stored type in it.
        /// </summary>
        public List<TerminalType> TerminalTypeList { get => terminalTypeList; set { SetProperty(ref terminalTypeList, value); } }
        private List<TerminalType> terminalTypeList;

        /// <summary>
        /// Every branch, including the null case that falls to default, sets port 10009 only when
        /// the port is 0; an existing port such as 8080 is kept. Changing the type then
        /// re-evaluates whether saving is allowed.
        /// </summary>
        public TerminalType SelectedTerminalType
        {
            get
            {
                return selectedTerminalType;
            }
            set
            {
                SetProperty(ref selectedTerminalType, value);
                switch (value?.Name)
                {
                    case PaymentTerminalType.Pax_S_Series:
                        if (TerminalPort == 0) { TerminalPort = 10009; }
                        break;
                    case PaymentTerminalType.Pax_A_Series:
                        if (TerminalPort == 0) { TerminalPort = 10009; }
                        break;
                    case PaymentTerminalType.Pax_A_Series_NP:
                        if (TerminalPort == 0) { TerminalPort = 10009; }
                        break;
                    case PaymentTerminalType.Pax_A_Series_EX:
                        if (TerminalPort == 0) { TerminalPort = 10009; }
                        break;
                    default:
                        if (TerminalPort == 0) { TerminalPort = 10009; }
                        break;
                }
                SaveCommand.ChangeCanExecute();
            }
        }
        private TerminalType selectedTerminalType;
        #endregion
    }
}
