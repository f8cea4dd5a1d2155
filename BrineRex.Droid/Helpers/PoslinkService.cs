/*
 * Sends a payment request to an external app by intent and turns the later result event into an
 * awaitable string. Only one request may be outstanding at a time. The tcs field holds the pending
 * completion source: each request claims it atomically, waits while it is taken, and releases it
 * when MainActivity.OnPoslinkResult fires or when starting the intent fails.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using BrineRex.Interfaces;
using Java.IO;
using Java.Util;
using Plugin.CurrentActivity;
using System.Threading.Tasks;

namespace BrineRex.Droid.Helpers
{
    internal class PoslinkService : IPoslink
    {
        internal const int PaymentReqCode = 5;


        private TaskCompletionSource<string> tcs;

        public Task<string> SendRequest(string requestType, string req)
        {
            //Wait until the last tcs is null, but no longer than 10 seconds.
            TaskCompletionSource<string> tcsNewInstance = new TaskCompletionSource<string>(Guid.NewGuid());
            var waitCount = 0;
            // The new source is installed only when the slot is empty. Otherwise the calling
            // thread blocks one second per try, and after the eleventh wait (about 11 seconds) a
            // fixed error JSON is returned instead.
            while (Interlocked.CompareExchange(ref this.tcs, tcsNewInstance, null) != null)
            {
                Task.Delay(1000).Wait();
                waitCount++;
                if (waitCount > 10)
                {
                    return Task.FromResult("{\"ResultCode\":\"000999\", \"ResultTxt\":\"previous task not return result...\"}");
                }
            }

            // The handler is declared as null first so the lambda can unsubscribe itself. It
            // clears the slot before completing the task, and an empty or whitespace-only result
            // cancels the task.
            EventHandler<PoslinkResult> onPoslinkResult = null;
            onPoslinkResult = (sender, e) =>
            {
                var tcs = Interlocked.Exchange(ref this.tcs, null);
                MainActivity.OnPoslinkResult -= onPoslinkResult;

                if (tcs != null)
                {
                    if (!string.IsNullOrWhiteSpace(e.ResultString))
                        tcs.SetResult(e.ResultString);
                    else
                        tcs.SetCanceled();
                }
            };
            MainActivity.OnPoslinkResult += onPoslinkResult;
            try
            {
                Intent intent = new Intent("com.prinozo.paxrequest");
                intent.PutExtra("RequestType", requestType.ToUpper());
                intent.PutExtra("Data", req);
                // If this throws, the error is logged, the handler is detached and the returned
                // task faults.
                CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, PaymentReqCode);
            }
            catch (Exception ex)
            {
                MainActivity.LogUnhandledException(ex);
                MainActivity.OnPoslinkResult -= onPoslinkResult;
                // The slot is cleared only if it still holds this request's source, which leaves
                // any newer request untouched.
                Interlocked.CompareExchange(ref this.tcs, null, tcsNewInstance);
                tcsNewInstance.TrySetException(ex);
            }

            return tcsNewInstance.Task;
        }
    }
}
