using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.Widget;
using BrineRex.Interfaces;
using Plugin.CurrentActivity;

namespace BrineRex.Droid.Helpers
{
    /// <summary>
    /// Toasts, notifications, the device's id, IP address and app version, and closing the app.
    /// </summary>
    internal class DeviceInfo : IDeviceInfo
    {
        private static int notificationId;

        public void ShortToast(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }

        public void LongToast(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        /// <summary>
        /// The device's ANDROID_ID (16 hex digits).
        /// </summary>
        public string GetUniqueIdentifier()
        {
            return Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        /// <summary>
        /// The version of this assembly, as PlatformDepends.GetExecutingAssembly gives it.
        /// </summary>
        public string GetExecutingAssemblyVersion()
        {
            return typeof(DeviceInfo).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The first IPv4 address of a network interface that is up, other than loopback;
        /// "0.0.0.0" when there is none.
        /// </summary>
        public string GetIPAdrress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? "0.0.0.0";
        }

        public string GetExternalFileDir()
        {
            return Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }

        public void CloseApp()
        {
            CrossCurrentActivity.Current.Activity.Finish();
        }

        /// <summary>
        /// A notification on the device, each with its own id so none replaces another. The data is
        /// not used.
        /// </summary>
        public void PushNotification(string title, string message, string data = null)
        {
            var notification = new Notification.Builder(Application.Context)
                .SetSmallIcon(Resource.Drawable.logo)
                .SetContentTitle(title)
                .SetContentText(message)
                .Build();
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            manager.Notify(++notificationId, notification);
        }

        public void PushErrorNotification(string message)
        {
            PushNotification("Error", message);
        }
    }
}
