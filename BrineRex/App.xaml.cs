/*
 * Holds process-wide static state that pages read and write directly: business and terminal
 * settings, tip and gratuity values, printer addresses, the current sale order and shared category
 * and table lists. It also wraps an Autofac ContainerBuilder. RegisterType calls add to the
 * current builder, BuildContainer turns it into IoCContainer, and ResetBuildContainer starts a new
 * empty builder. Both constructors set MainPage and replace the static builder, so registrations
 * made before an App instance is created are dropped. Only the constructor taking IPlatformDepends
 * fills PlatformDepends.
 */
using System;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Payment;
using BrineRex.Peripherals;
using System.Collections.ObjectModel;
using System.Net.Http;
using Autofac;
using BrineRex.Models;
using Xamarin.Forms;

namespace BrineRex
{
    public class App : Application
    {
        /// <summary>
        /// Set only by the constructor that takes IPlatformDepends; with the parameterless
        /// constructor, PlatformDepends stays null.
        /// </summary>
        private static IPlatformDepends staticPlatformDepends;
        public static IPlatformDepends PlatformDepends => staticPlatformDepends;
        public static HttpClient httpClient { get; set; }
        public static string BusinessName { get; internal set; }
        public static string BusinessAddress { get; internal set; }
        public static string BusinessCityState { get; internal set; }
        public static string BusinessPhone { get; internal set; }
        public static string BusinessEmail { get; internal set; }
        public static DateTime StartWorkTime { get; set; }
        public static string PromoMessage { get; internal set; }
        public static string ServerURL { get; internal set; }
        public static string StoreId { get; internal set; }
        public static string UserName { get; internal set; }
        public static string Token { get; internal set; }
        public static string DeviceId { get; internal set; }
        public static bool IntegratedPaymentMode { get; internal set; }
        public static bool InsertCardWarning { get; internal set; }
        public static bool PrintPRINOZOMerchantReceipt { get; internal set; }
        public static bool PrintTechReceipt { get; internal set; }
        public static string TerminalName { get; internal set; }
        public static bool CustomerInterface { get; internal set; }
        public static bool FrontScreenSignature { get; internal set; }
        public static bool OnScreenSignature { get; internal set; }
        public static bool AskTip { get; internal set; }
        public static bool ShowTipRecommendation { get; internal set; }
        public static decimal Tip1 { get; internal set; }
        public static decimal Tip2 { get; internal set; }
        public static decimal Tip3 { get; internal set; }
        public static decimal Tip4 { get; internal set; }
        public static bool AskCashBack { get; internal set; }
        public static bool DueAmountReadOnly { get; internal set; }
        public static bool UseCloudSms { get; internal set; }
        public static bool UsePhoneSms { get; internal set; }
        public static string TerminalIpAddress { get; internal set; }
        public static int TerminalPort { get; internal set; }
        public static string TerminalAuthKey { get; internal set; }
        public static string TerminalSerialNo { get; internal set; }
        public static bool AutoPrintCashReceipt { get; internal set; }
        public static bool StopCreditCardTermPrint { get; internal set; }
        public static int ReceiptCopies { get; internal set; }
        public static bool PriceOnKitchen { get; internal set; }
        public static string StoreKey { get; internal set; }
        public static bool UseWebOrder { get; internal set; }
        public static bool AutoGratuity { get; internal set; }
        public static int AutoGratuityStartingGuests { get; internal set; }
        public static decimal AutoGratuityRate { get; internal set; }
        /// <summary>
        /// TerminalType, SplitBy, SplittedPaymentAmount and SaleOrderIdToOpen are public fields
        /// rather than properties, so any code can write them with no internal-set restriction.
        /// </summary>
        public static PaymentTerminalType TerminalType;
        public static bool TerminalAuthenticated { get; internal set; }
        public static decimal SaleItemQuantity { get; internal set; }
        public static string BusinessType { get; internal set; }
        public static int SplitBy;
        public static decimal SplittedPaymentAmount;
        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static string AppFunction { get; internal set; }
        public static decimal BeginningCash { get; internal set; }
        public static bool CentralizedGiftCardSystem { get; set; }
        public static string CentralizedGiftCardSystemUserName { get; set; }
        public static string CentralizedGiftCardSystemPassword { get; set; }
        public static bool TechRequired { get; internal set; }
        public static bool RealtimeTechInfo { get; internal set; }
        public static bool ModifierRequired { get; set; }
        public static bool NonCommission { get; internal set; }
        public static bool DisplayTechSaleAmount { get; internal set; }
        public static bool TableRequired { get; internal set; }
        public static bool PresetTable { get; internal set; }
        public static bool UseTableMapping { get; internal set; }
        public static bool CustomerRequired { get; internal set; }
        public static bool StayInCategoryWhenDone { get; internal set; }
        public static long TableId { get; internal set; }
        public static string TableName { get; internal set; }
        public static long ProviderId { get; internal set; }
        public static string ProviderName { get; internal set; }
        /// <summary>
        /// Starts as an empty DeviceUserDto, so readers get an object rather than null until some
        /// code assigns a user.
        /// </summary>
        public static DeviceUserDto TerminalUser { get; internal set; } = new DeviceUserDto();
        public static bool ShowAllProducts { get; internal set; }
        public static bool CashiersSeeAll { get; internal set; }
        public static bool ReportFunctionOff { get; internal set; }
        public static bool ReportVeryDetailed { get; internal set; }
        public static bool UseEloPaypoint { get; internal set; }
        public static bool UsePOSX { get; internal set; }
        public static RoleControlEnums TerminalUserRoleElevated { get; set; }
        public static bool SupervisedPaymentOptions { get; internal set; }
        public static bool FullCloudConnection { get; internal set; }
        public static bool FullCloudStorage { get; internal set; }
        public static decimal FullTurnAmount { get; internal set; }
        public static int Turn_Count_Option { get; internal set; }
        public static decimal SurchargeRate { get; internal set; }
        public static long WalleteGiftBusinessId { get; internal set; }
        /// <summary>
        /// Categories and Tables are each created once. Adding or removing items raises change
        /// notifications to bound views. Assigning a new collection to the static field would not
        /// notify anything already bound to the old one.
        /// </summary>
        public static ObservableCollection<CategoryDto> Categories = new ObservableCollection<CategoryDto>();
        public static ObservableCollection<TableDto> Tables = new ObservableCollection<TableDto>();
        public static bool UseFrontCamera { get; internal set; }
        public static bool UseInternalPrinter { get; internal set; }
        public static bool KitchenPrintAsLabelPrinter { get; internal set; }
        public static bool UseNetworkPrinter { get; internal set; }
        public static string ReceiptPrinterIpAddress { get; internal set; }
        public static string KitchenPrinterIpAddress { get; internal set; }
        public static bool KitchenPrinterSmallFont { get; internal set; }
        public static string LabelPrinterIpAddress { get; internal set; }
        public static bool UseKitchenBeeper { get; internal set; }
        /// <summary>
        /// Starts as an empty SaleOrderDto, so code reading the current sale before one is set
        /// still gets an instance.
        /// </summary>
        public static SaleOrderDto SaleOrder = new SaleOrderDto();
        /// <summary>
        /// One shared cloud service instance is created when the App type is initialized and used
        /// by any code referencing this field.
        /// </summary>
        public static PrinozoCloudService prinozoCloudService = new PrinozoCloudService();
        public static long SaleOrderIdToOpen;

        /// <summary>
        /// Stays null until BuildContainer succeeds; a failed build leaves whatever value it held
        /// before.
        /// </summary>
        public static IContainer IoCContainer;
        /// <summary>
        /// Static, so it is shared by all App instances; each constructor and ResetBuildContainer
        /// replace it, discarding pending registrations.
        /// </summary>
        private static ContainerBuilder builder;
        public App()
        {
            builder = new ContainerBuilder();
            MainPage = new MainPage();
        }

        public App(IPlatformDepends platformDepends)
        {
            staticPlatformDepends = platformDepends;
            builder = new ContainerBuilder();
            MainPage = new MainPage();
        }

        /// <summary>
        /// An Autofac ContainerBuilder can be built only once, so a fresh builder is needed before
        /// registering types again and calling BuildContainer a second time.
        /// </summary>
        public static void ResetBuildContainer()
        {
            builder = new ContainerBuilder();
        }

        public static void RegisterType<T>() where T : class
        {
            // Registers T as itself, so it is resolved by its own concrete type.
            builder.RegisterType<T>();
        }

        public static void RegisterType<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            // Once As is used, Autofac exposes T only as TInterface, so resolving the concrete
            // type T directly fails for this registration.
            builder.RegisterType<T>().As<TInterface>();
        }

        public static void BuildContainer()
        {
            try
            {
                // Should be called after all RegisterType calls, since registrations added to a
                // builder after Build are not in this container.
                IoCContainer = builder.Build();
            }
            catch (Exception ex)
            {
                // Build errors are not rethrown; they only appear as a long toast, and
                // IoCContainer keeps its previous value, possibly null.
                DependencyService.Get<Interfaces.IDeviceInfo>().LongToast("Container build: " + ex.Message);
            }
        }

        #region "Don't use, add code to individual pages"
        /// <summary>
        /// OnStart, OnSleep and OnResume are deliberately empty; the region label directs lifecycle
        /// handling into individual pages.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
        #endregion
    }
}
