/*
 * Starts other installed apps from the shared application context and brings the app's
 * MainActivity back to the front. CallComponentName and LaunchUriScheme both look up a package's
 * launch intent. LaunchUriScheme also falls back to a market details link when the package has no
 * launch intent, and it reports the outcome as a completed task. Failures in starting an activity
 * are caught inside each method rather than thrown to callers.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Widget;
using BrineRex.Interfaces;
using Plugin.CurrentActivity;

namespace BrineRex.Droid.Helpers
{
    internal class OpenAppService : Android.App.Activity, IOpenAppService
    {
        public void CallComponentName(string componentName)
        {
            var intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(componentName);
            if (intent != null)
            {
                try
                {
                    // NewTask is required here because the intent is started from the application
                    // context, not from an activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    Android.App.Application.Context.StartActivity(intent);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public Task<bool> LaunchUriScheme(string stringUri)
        {
            try
            {
                var intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(stringUri);
                if (intent != null)
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                    Android.App.Application.Context.StartActivity(intent);
                }
                else
                {
                    intent = new Intent(Intent.ActionView);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.SetData(Android.Net.Uri.Parse("market://details?id=" + stringUri));
                    Android.App.Application.Context.StartActivity(intent);
                }

                return Task.FromResult(true);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }

        public void ReturnToPRINOZOFromPaymentApp()
        {
            try
            {
                Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // ReorderToFront brings an existing MainActivity instance forward instead of
                // stacking a new one. Any failure is shown as a short toast carrying the exception
                // message.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
            }
            catch (Exception e)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, e.Message, Android.Widget.ToastLength.Short).Show();
            }
        }
    }
}
