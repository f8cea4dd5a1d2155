/*
 * Builds the app's root master-detail shell. The constructor gets the platform services, checks
 * the local database, copies the saved server connection into static App settings, and then fills
 * the slide-out menu and the first detail page according to App.AppFunction and App.BusinessType.
 * Tapping a menu item creates a new page from that item's TargetType and shows it as the detail.
 * In POS mode with web orders on, the timing service's SchedulePrint event starts web-order
 * printing. Other methods post unposted sale orders and payments from SQLite to the server, and
 * register or validate a device license backed by a local license file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Platform file service, used only by the license methods to check for the license file
        /// and to write it.
        /// </summary>
        private IFileOperation FileService;
        /// <summary>
        /// Platform device service: it shows the database warning toast and supplies the value that
        /// RegisterDeviceAsync sends as storeId.
        /// </summary>
        private IDeviceInfo deviceInfo;
        /// <summary>
        /// Assigned only in SettingUp, for POS mode with App.UseWebOrder true; in every other case
        /// it stays null.
        /// </summary>
        private ITiming timingService;
        private Credentials creds;


        /// <summary>
        /// Read by the constructor's connection check and by ReadServerSettings. It is a separate
        /// instance from sqliteDatabase, which the sync handler reads and writes.
        /// </summary>
        private PrinozoDatabase database;
        /// <summary>
        /// Starts at a fixed default; Validate overwrites it with the license expiry, but only on
        /// one of its warning days.
        /// </summary>
        private DateTime expireDate;
        private PrinozoDatabase sqliteDatabase;

        /// <summary>
        /// Holds the time value from the most recent call to either timing handler.
        /// </summary>
        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// The order of steps matters here. Services and databases are created before they are
        /// used. InitializeComponent must run before masterPage, which the XAML creates, is
        /// touched. SettingUp runs last because it writes to masterPage and Detail.
        /// </summary>
        public MainPage()
        {
            FileService = DependencyService.Get<IFileOperation>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            creds = new Credentials();
            sqliteDatabase = new PrinozoDatabase();
            expireDate = new DateTime(1900, 1, 1);
            database = new PrinozoDatabase();


            // A failed connection only shows a long toast; construction still goes on.
            if (!database.IsConnected)
            {
                deviceInfo.LongToast("Database corrupted. Please reinstall the app");
            }
            InitializeComponent();

            // Popover shows the menu as an overlay that opens over the detail, instead of a fixed
            // panel beside it.
            MasterBehavior = MasterBehavior.Popover;

            // Menu taps go to OnItemSelected, which swaps the detail page.
            masterPage.ListView.ItemSelected += OnItemSelected;

            Title = "PRINOZO Store";

            SettingUp();
        }

        /// <summary>
        /// Handler for the timing service's SchedulePrint event; SettingUp subscribes it only in
        /// POS mode with App.UseWebOrder true.
        /// </summary>
        private async void TimingService_SchedulePrint(DateTime time)
        {
            CurrentTime = time;
            // The try is needed because this is an async void handler: an exception that escaped
            // would have no Task to hold it and would be rethrown on the synchronization context.
            try
            {
               await  WebOrderService.PrintWebOrders();
            }
            catch (Exception ex)
            {
                var t = ex.Message;
            }
        }

        /// <summary>
        /// Sends local records to the server one at a time. It first attempts every unposted paid
        /// sale order and only then every unposted payment. Each record is stored as a JSON string,
        /// deserialized into its DTO and posted. If a post throws, that record's local update is
        /// skipped and the loop goes on to the next record.
        /// </summary>
        private async void TimingService_SyncServer(DateTime time)
        {
            CurrentTime = time;
            JsonHelpers<SaleOrderDto> saleOrderJsonHelper = new JsonHelpers<SaleOrderDto>();
            PrinozoApi<SaleOrderDto> saleOrderApi = new PrinozoApi<SaleOrderDto>();

            var saleOrders = sqliteDatabase.GetUnpostedPaidSaleOrders();
            int count = saleOrders.Count();
            foreach (var item in saleOrders)
            {
                // JsonStringProperty holds the whole DTO as JSON; what is posted is the
                // deserialized copy.
                var mySaleOrder = saleOrderJsonHelper.JsonDeserializer(item.JsonStringProperty);

                // post sale order
                try
                {
                    var result = await saleOrderApi.PostAsync("saleorders", mySaleOrder);
                    // Double quotes are removed from the reply before it is stored as the order
                    // number. For example, a body of "A12" with its JSON quotes becomes A12.
                    mySaleOrder.OrderNumber = result.Replace("\"", "");
                    // Runs only after a successful post. It writes back the order, now holding the
                    // server's number, with the flag true.
                    sqliteDatabase.UpdateSaleOrder(mySaleOrder, true);
                }
                catch (Exception ex)
                {
                }

            }

            JsonHelpers<PaymentDto> PaymentJsonHelper = new JsonHelpers<PaymentDto>();
            PrinozoApi<PaymentDto> paymentApi = new PrinozoApi<PaymentDto>();

            var payments = sqliteDatabase.GetUnpostedPayments();
            count = payments.Count();
            foreach (var sqlitePayment in payments)
            {
                // The DTO is posted, but the flag is set on the stored SQLite record
                // sqlitePayment, and that record is what gets saved.
                var myPayment = PaymentJsonHelper.JsonDeserializer(sqlitePayment.JsonStringProperty);

                // post payment
                try
                {
                    var result = await paymentApi.PostAsync("payments", myPayment);
                    // Marked posted only once PostAsync has returned without throwing.
                    sqlitePayment.IsPosted = true;
                    sqliteDatabase.SavePayment(sqlitePayment);
                }
                catch (Exception ex)
                {
                }

            }

        }


        /// <summary>
        /// Copies the first stored server connection into App's static settings and reports whether
        /// that worked. It returns false if reading the database throws or if no connection row
        /// exists. On false, SettingUp shows an empty menu and the settings page.
        /// </summary>
        private bool ReadServerSettings()
        {
            ServerConnection Connection = new ServerConnection();
            try
            {
                // FirstOrDefault gives null for an empty table, and that null is handled by the
                // check below.
                Connection = database.GetAllServerConnections().FirstOrDefault();
                var t = database.GetServerConnection(1);
            }
            catch
            {
                return false;
            }
            if (Connection != null)
            {
                App.BusinessName = Connection.BusinessName;
                App.BusinessAddress = Connection.BusinessAddress;
                App.BusinessCityState = Connection.BusinessCityState;
                App.BusinessPhone = Connection.BusinessPhone;
                App.BusinessEmail = Connection.BusinessEmail;
                App.PromoMessage = Connection.PromoMessage;
                App.StoreId = Connection.StoreId;
                App.ServerURL = Connection.ApiServerUrl;
                // The token is Base64 of the UTF-8 text "UserName:Password", the HTTP Basic
                // credential form. For example, user a with password b gives a:b, which encodes to
                // YTpi.
                App.Token = Convert.ToBase64String(Encoding.UTF8.GetBytes(Connection.UserName + ":" + Connection.Password));
                App.UserName = Connection.UserName;
                // Every successful load starts with a new, empty terminal user object.
                App.TerminalUser = new DeviceUserDto();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the detail page with the page named by the tapped menu item.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The as-cast gives null for a cleared selection or a non-menu item, so the body is
            // skipped.
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                try
                {
                    // Activator.CreateInstance needs a public parameterless constructor. If the
                    // type lacks one, or its constructor throws, the catch leaves the current
                    // detail unchanged.
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                    // Clearing the selection lets the same item be tapped again. It also raises
                    // ItemSelected once more with null, which the null check above ignores.
                    masterPage.ListView.SelectedItem = null;
                    // Closes the popover menu so that the new detail page can be seen.
                    IsPresented = false;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Builds the menu list and chooses the first detail page. The main switch is on
        /// App.AppFunction; in POS mode there is a second choice by App.BusinessType and
        /// App.ScreenWidth. Each branch sets Detail itself. The finished list is then bound to the
        /// menu in one step.
        /// </summary>
        private void SettingUp()
        {


            // Reading the settings is the gate: without a connection row, none of the
            // mode-specific menus are built.
            if (ReadServerSettings())
            {
                // Populate the slide-out menu
                if (!string.IsNullOrEmpty(App.BusinessName))
                {
                    masterPage.BusinessName = App.BusinessName;
                }
                else
                {
                    // An empty or null business name falls back to this fixed heading.
                    masterPage.BusinessName = "PRINOZO STORE";
                }

                // The order in which items are added is the order the menu shows.
                List<MasterPageItem> menuList = new List<MasterPageItem>();
                // An unmatched or null AppFunction falls through to the default case at the
                // bottom.
                switch (App.AppFunction)
                {
                    case "POS":

                        // Both conditions must hold. For example, a HybridSalon with a ScreenWidth
                        // of exactly 720 fails the strict > test and falls to the BusinessType
                        // switch. HybridSalon matches no case there, so that device gets the
                        // default CategoryPage menu.
                        if (App.BusinessType == "HybridSalon" && App.ScreenWidth > 720)
                        {
                            menuList.Add(new MasterPageItem
                            {
                                Title = "Sales",
                                TargetType = typeof(SalonSelectProviderWebViewPage)
                                ,
                                IconSource = "shopping_cart.png"
                            });
                            menuList.Add(new MasterPageItem
                            {
                                Title = "Check-in",
                                TargetType = typeof(CheckInMenuPage)
                                ,
                                IconSource = "cash_register.png"
                            });

                            // Reports is left out of the menu when App.ReportFunctionOff is true;
                            // the same check appears in each POS branch.
                            if (!App.ReportFunctionOff)
                            {
                                menuList.Add(new MasterPageItem
                                {
                                    Title = "Reports",
                                    TargetType = typeof(ReportMenuPage)
                                    ,
                                    IconSource = "report.png"
                                });
                            }

                            menuList.Add(new MasterPageItem
                            {
                                Title = "Direct Pay",
                                TargetType = typeof(DirectPaymentPage)
                                ,
                                IconSource = "cash_register.png"
                            });
                            menuList.Add(new MasterPageItem
                            {
                                Title = "Settings",
                                TargetType = typeof(SettingMenuPage)
                                ,
                                IconSource = "settings.png"
                            });
                            menuList.Add(new MasterPageItem
                            {
                                Title = "About",
                                TargetType = typeof(ContactsPage)
                                ,
                                IconSource = "about.png"
                            });
                            // Initial page to show user  
                            Detail = new NavigationPage(new ContactsPage());
                        }
                        else
                        {
                            // The business type chooses which page the Sales item and the first
                            // detail use.
                            switch (App.BusinessType)
                            {
                                case "NativeSalon":
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Sales",
                                        TargetType = typeof(CategoryPage)
                                   ,
                                        IconSource = "shopping_cart.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Check-in",
                                        TargetType = typeof(CheckInMenuPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });

                                    if (!App.ReportFunctionOff)
                                    {
                                        menuList.Add(new MasterPageItem
                                        {
                                            Title = "Reports",
                                            TargetType = typeof(ReportMenuPage)
                                   ,
                                            IconSource = "report.png"
                                        });
                                    }

                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Direct Pay",
                                        TargetType = typeof(DirectPaymentPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Settings",
                                        TargetType = typeof(SettingMenuPage)
                                   ,
                                        IconSource = "settings.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "About",
                                        TargetType = typeof(ContactsPage)
                                   ,
                                        IconSource = "about.png"
                                    });
                                    // Initial page to show user  
                                    Detail = new NavigationPage(new CategoryPage());
                                    break;
                                // The same menu as NativeSalon, except that Sales and the first
                                // detail use Category2Page.
                                case "StandAloneQuickServiceRestaurant":
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Sales",
                                        TargetType = typeof(Category2Page)
                                   ,
                                        IconSource = "shopping_cart.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Check-in",
                                        TargetType = typeof(CheckInMenuPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });

                                    if (!App.ReportFunctionOff)
                                    {
                                        menuList.Add(new MasterPageItem
                                        {
                                            Title = "Reports",
                                            TargetType = typeof(ReportMenuPage)
                                   ,
                                            IconSource = "report.png"
                                        });
                                    }

                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Direct Pay",
                                        TargetType = typeof(DirectPaymentPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Settings",
                                        TargetType = typeof(SettingMenuPage)
                                   ,
                                        IconSource = "settings.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "About",
                                        TargetType = typeof(ContactsPage)
                                   ,
                                        IconSource = "about.png"
                                    });
                                    // Initial page to show user  
                                    Detail = new NavigationPage(new Category2Page());
                                    break;
                                // Any other business type, HybridSalon on a narrow screen
                                // included, gets the NativeSalon layout.
                                default:
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Sales",
                                        TargetType = typeof(CategoryPage)
                                   ,
                                        IconSource = "shopping_cart.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Check-in",
                                        TargetType = typeof(CheckInMenuPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });

                                    if (!App.ReportFunctionOff)
                                    {
                                        menuList.Add(new MasterPageItem
                                        {
                                            Title = "Reports",
                                            TargetType = typeof(ReportMenuPage)
                                   ,
                                            IconSource = "report.png"
                                        });
                                    }

                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Direct Pay",
                                        TargetType = typeof(DirectPaymentPage)
                                   ,
                                        IconSource = "cash_register.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "Settings",
                                        TargetType = typeof(SettingMenuPage)
                                   ,
                                        IconSource = "settings.png"
                                    });
                                    menuList.Add(new MasterPageItem
                                    {
                                        Title = "About",
                                        TargetType = typeof(ContactsPage)
                                   ,
                                        IconSource = "about.png"
                                    });
                                    // Initial page to show user  
                                    Detail = new NavigationPage(new CategoryPage());
                                    break;
                            }
                        }
                        // Runs after every POS sub-branch, so web-order printing can be turned on
                        // for any business type.
                        if (App.UseWebOrder == true)
                        {
                            timingService = DependencyService.Get<ITiming>();
                            timingService.SchedulePrint += TimingService_SchedulePrint;
                        }


                        break;
                   // Kiosk mode offers only Order, Settings and About, with no check-in, reports
                   // or payments.
                   case "KIOSK":
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Order",
                            TargetType = typeof(CategoryPage)
                             ,
                            IconSource = "shopping_cart.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Settings",
                            TargetType = typeof(SettingMenuPage)
                             ,
                            IconSource = "settings.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "About",
                            TargetType = typeof(ContactsPage)
                             ,
                            IconSource = "about.png"
                        });
                        // Initial page to show user  
                        Detail = new NavigationPage(new CategoryPage());
                        break;
                    // Builds exactly the same menu and first page as KIOSK.
                    case "KIOSK_OrderOnly":
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Order",
                            TargetType = typeof(CategoryPage)
                             ,
                            IconSource = "shopping_cart.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Settings",
                            TargetType = typeof(SettingMenuPage)
                             ,
                            IconSource = "settings.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "About",
                            TargetType = typeof(ContactsPage)
                             ,
                            IconSource = "about.png"
                        });
                        // Initial page to show user  
                        Detail = new NavigationPage(new CategoryPage());
                        break;
                    // No sales or check-in items. Direct Pay is first, and the app opens straight
                    // on CheckoutPage.
                    case "POS_ServerLess":

                        menuList.Add(new MasterPageItem
                        {
                            Title = "Direct Pay",
                            TargetType = typeof(DirectPaymentPage)
                             ,
                            IconSource = "cash_register.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Settings",
                            TargetType = typeof(SettingMenuPage)
                             ,
                            IconSource = "settings.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "About",
                            TargetType = typeof(ContactsPage)
                             ,
                            IconSource = "about.png"
                        });
                        // Initial page to show user  
                        Detail = new NavigationPage(new CheckoutPage(""));
                        break;
                    // The menu is limited to customer check-in and provider sign-in and sign-out,
                    // and opens on customer check-in.
                    case "CHECK_IN":

                        menuList.Add(new MasterPageItem
                        {
                            Title = "Customer Check_in",
                            TargetType = typeof(CustomerSignIn)
                             ,
                            IconSource = "customers.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Provider Sign_in",
                            TargetType = typeof(ProviderSignInPage)
                             ,
                            IconSource = "login.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Provider Sign_out",
                            TargetType = typeof(ProviderSignOutPage)
                             ,
                            IconSource = "logout.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Settings",
                            TargetType = typeof(SettingMenuPage)
                             ,
                            IconSource = "settings.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "About",
                            TargetType = typeof(ContactsPage)
                             ,
                            IconSource = "about.png"
                        });
                        // Initial page to show user  
                        Detail = new NavigationPage(new CustomerSignIn());
                        break;
                    // Unknown AppFunction values get Sales, Check-in and Reports. Here Reports is
                    // added without checking App.ReportFunctionOff, and there is no Direct Pay
                    // item.
                    default:
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Sales",
                            TargetType = typeof(CategoryPage)
                    ,
                            IconSource = "shopping_cart.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Check-in",
                            TargetType = typeof(CheckInMenuPage)
                    ,
                            IconSource = "cash_register.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Reports",
                            TargetType = typeof(ReportMenuPage)
                    ,
                            IconSource = "report.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "Settings",
                            TargetType = typeof(SettingMenuPage)
                    ,
                            IconSource = "settings.png"
                        });
                        menuList.Add(new MasterPageItem
                        {
                            Title = "About",
                            TargetType = typeof(ContactsPage)
                    ,
                            IconSource = "about.png"
                        });
                        // Initial page to show user  
                        Detail = new NavigationPage(new CategoryPage());
                        break;
                }

                // Bound only after the list is complete, so the menu view gets the full list in
                // one assignment.
                masterPage.ListView.ItemsSource = menuList;

            }
            else
            {

                // With no server settings, the menu is bound to an empty list, and the settings
                // page is the only page the user can reach.
                List<MasterPageItem> menuList = new List<MasterPageItem>();

                masterPage.ListView.ItemsSource = menuList;
                // Initial page to show user  
                Detail = new NavigationPage(new SettingPage());
                return;
            }
        }

        /// <summary>
        /// Returns true on every path, including when an exception is thrown. Validate runs only
        /// when the license file is missing and RegisterDeviceAsync returns false, and Validate's
        /// own result is not used.
        /// </summary>
        private bool ValidateLicense(string deviceId)
        {
            try
            {
                // An existing license file skips registration and validation completely.
                if (!FileService.FileExists("gposstore.lic"))
                    if (!RegisterDeviceAsync(deviceId))
                    {
                        Validate(deviceId);
                        return true;
                    }
                return true;
            }
            catch
            {
                return true;
            }
        }


        /// <summary>
        /// Blocks on ValidateDeviceAsync through .Result and returns false when the server reports
        /// that the device is not validated. Otherwise it returns true, after a sound and a stored
        /// expiry date on warning days.
        /// </summary>
        private bool Validate(string deviceId)
        {
            // Check if any subscription ?
            PrinozoLicense license = new PrinozoLicense();

            // validate device
            var result = license.ValidateDeviceAsync(deviceId).Result;

            if (result.IsValidated == false)
                return false;
            // Both operands are DateTime values, so t is the exact gap, time of day included. For
            // example, an expiry at midnight five days after today gives exactly 5 days.
            TimeSpan t = result.ExpireDate - DateTime.Today;

            // The comparison is exact equality. An expiry that has a time of day other than
            // midnight matches none of 10, 5 or 3 days, and only those three days ever trigger the
            // warning.
            if (t == new TimeSpan(10, 00, 00, 00) ||
                t == new TimeSpan(5, 00, 00, 00) ||
                t == new TimeSpan(3, 00, 00, 00))
            {
                SoundHelpers.LicenseExpireSound();
                expireDate = result.ExpireDate;
            }

            return true;
        }

        /// <summary>
        /// Runs synchronously, because it blocks on RegisterDevice with Wait(). The response text
        /// decides the outcome, and the license file is written only when the response contains
        /// neither rejection marker.
        /// </summary>
        private bool RegisterDeviceAsync(string deviceId)
        {

            // Create the register licence for the device
            PrinozoLicense prinozoLicense = new PrinozoLicense();

            try
            {
                var storeId = deviceInfo.GetIPAdrress(); // get user IP ADDRESS

                // If the task faults, Wait() throws an AggregateException, and the catch below
                // turns it into false.
                prinozoLicense.RegisterDevice(deviceId, storeId).Wait();


                // Both checks are case-sensitive substring matches on the response text. For
                // example, a message containing Error with a capital E passes this check.
                if (prinozoLicense.ResponseMessage.Contains("Payment required") ||
                   prinozoLicense.ResponseMessage.Contains("error"))
                {

                    return false;
                }
                //  Write it on disk
                FileService.SaveTextAsync("gposstore.lic", prinozoLicense.ResponseMessage);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
