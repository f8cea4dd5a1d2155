// Stand-in for Xamarin.Essentials MainThread (platform part): posts to the app's main thread as Android does,
// through Xamarin.Forms' Device, whose platform services the host installs.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }
}
