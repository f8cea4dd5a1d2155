using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using BrineRex.Droid.Helpers;
using BrineRex.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace BrineRex.Droid
{
    /// <summary>
    /// The start: sets up the platform, registers the services 002 fetches from DependencyService,
    /// and loads the app. It also passes the payment app's replies on to PoslinkService.
    /// </summary>
    [Activity(MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Raised with the payment app's reply to a PoslinkService request (request code 5). A
        /// missing reply gives a null ResultString.
        /// </summary>
        public static event EventHandler<PoslinkResult> OnPoslinkResult;

        public static void LogUnhandledException(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // First: PrintService and HPCFDService read the current activity in static fields.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // In device-independent units, as the pages lay out.
            App.ScreenWidth = (int)Device.Info.ScaledScreenSize.Width;
            App.ScreenHeight = (int)Device.Info.ScaledScreenSize.Height;
            App.httpClient = new HttpClient();

            // Before LoadApplication: the MainPage constructor already fetches them.
            DependencyService.Register<IPrintService, PrintService>();
            DependencyService.Register<IEloPaypointService, EloPaypointService>();
            DependencyService.Register<ISqlite, SqliteService>();
            DependencyService.Register<ITiming, TimingService>();
            DependencyService.Register<IPoslink, PoslinkService>();
            DependencyService.Register<IPosxService, PosxService>();
            DependencyService.Register<IStarMicronicService, StarMicronicService>();
            DependencyService.Register<IOpenAppService, OpenAppService>();
            DependencyService.Register<IDeviceInfo, Helpers.DeviceInfo>();
            DependencyService.Register<IFileOperation, FileOperation>();

            LoadApplication(new App(new PlatformDepends()));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == PoslinkService.PaymentReqCode)
                OnPoslinkResult?.Invoke(this, new PoslinkResult { ResultString = data?.GetStringExtra("Data") });
        }
    }
}
