/*
 * Routes print and display output from shared code to Android devices and apps. PrintAsync sends
 * text lines to a network printer over TCP, and PrintIntent hands them to whichever app accepts a
 * plain-text share. PrintVFD and PrintViceVFD send text to line displays through custom intent
 * actions. PrintHPCFD shows customer-facing data on a secondary screen through HpPresentation, and
 * the static presentation field keeps the one currently shown so the next call can dismiss it.
 * Failures are swallowed, and only PrintIntent tells the user about them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using BrineRex.Interfaces;
using Plugin.CurrentActivity;
using Android.Media;
using BrineRex.Helpers;

namespace BrineRex.Droid.Helpers
{
    public class PrintService : IPrintService
    {
        public async  Task<int> PrintAsync(string ipAddress, int port, IList<string> printLines)
        {
            Socket pSocket = new Socket(SocketType.Stream, ProtocolType.IP) { SendTimeout = 2000 };
            // Each line is UTF-8 encoded and followed by a line feed, so ["AB","C"] becomes 41 42
            // 0A 43 0A, five bytes. Sends time out after 2000 ms.
            List<byte> outputList = new List<byte>();
            foreach (var inputLine in printLines)
            {
                outputList.AddRange(System.Text.Encoding.UTF8.GetBytes(inputLine));
                outputList.Add(0x0A);
            }

            // The method returns the number of bytes sent on success. It returns 0 when the
            // address cannot be parsed, the connection fails or the send throws.
            var result = 0;
            try
            {
                await pSocket.ConnectAsync(IPAddress.Parse(ipAddress), port);

                if (pSocket.Connected)
                {
                    result = await pSocket.SendAsync(outputList.ToArray(), SocketFlags.None);
                    pSocket.Close();
                    return result;
                }
            }
            catch
            {
                // ignored
            }
            return result;
        }

        public void PrintIntent(IList<string> printLines)
        {
            // Lines are joined with commas inside brackets, verbatim and without quoting:
            // ["a","b"] gives "[a,b]", and an empty list gives "[]".
            int index = 0;
            string joinedString = "[";
            foreach (var inputLine in printLines)
            {
                joinedString = joinedString  + inputLine;
                if (index < printLines.Count-1)
                {
                    joinedString = joinedString + ",";
                }
                index = index + 1;
            }
            joinedString = joinedString + "]";
            try
            {
                Intent sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.SetType("text/plain");
                sendIntent.PutExtra(Intent.ExtraText, joinedString);
                // If starting the share throws, for example when no app accepts it, a short toast
                // says the print app is unavailable.
                CrossCurrentActivity.Current.Activity.StartActivityForResult(sendIntent, 1);
            }
            catch 
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, "print app is unavailable", Android.Widget.ToastLength.Short).Show();
            }
        }

        public void PrintVFD(string topText, string bottomText)
        {
            try
            {
                Intent lcdIntent = new Intent("com.prinozo.displaylcd");
                // Both lines travel in one extra, separated by a pipe: "Total" and "5.00" give
                // "Total|5.00". A pipe inside either text is not escaped.
                lcdIntent.PutExtra(Intent.ExtraText, topText + "|" + bottomText);
                CrossCurrentActivity.Current.Activity.StartActivityForResult(lcdIntent, 1);
            }
            catch 
            {
                // ignored
            }
        }

        public void PrintViceVFD(string vfdJsonString)
        {
            try
            {
                Intent viceIntent = new Intent("com.prinozo.displayvicelcd");
                // The JSON string is passed on unchanged as the intent's text extra.
                viceIntent.PutExtra(Intent.ExtraText, vfdJsonString);
                CrossCurrentActivity.Current.Activity.StartActivityForResult(viceIntent, 1);
            }
            catch
            {
                // ignored
            }
        }

        // customer facing display
        private static HpPresentation presentation;

        public void PrintHPCFD(HPCFDdata data)
        {
            try
            {
                // The activity and its route are read on each call, using the activity current at
                // that moment. With no current activity the call does nothing. The display is null
                // when no live-video route has a presentation display; nothing is shown then.
                var activity = CrossCurrentActivity.Current.Activity;
                var mediaRouter = (MediaRouter)activity.GetSystemService(Android.Content.Context.MediaRouterService);
                var routeInfo = mediaRouter.GetSelectedRoute(MediaRouteType.LiveVideo);
                var display = routeInfo.PresentationDisplay;
                if (display != null)
                {
                    // The previous presentation is taken out of the field before it is dismissed.
                    // The replacement is built with screen type 0, which is the Hp layout.
                    if (presentation != null)
                    {
                        var previous = presentation;
                        presentation = null;
                        previous.Dismiss();
                    }
                    presentation = new HpPresentation(activity, display, data, 0);
                    if (presentation != null)
                    {
                        presentation.Show();
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        public void BackToMainScreen()
        {
            if (presentation != null)
            {
                // The field keeps its reference after dismissal, so the next PrintHPCFD call
                // dismisses this presentation again before replacing it.
                presentation.Dismiss();
            }
        }

    }


    /// <summary>
    /// A dialog shown on a secondary display that fills one of two layouts from the HPCFDdata given
    /// at construction.
    /// </summary>
    public class HpPresentation : Presentation
    {
        private HPCFDdata _data;
        private int _screenType;
        public HpPresentation(Context context, Display display,HPCFDdata data, int screenType = 0)
                : base(context, display)
        {
            _data = data;
            _screenType = screenType;
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Screen type 1 selects the Flykios layout, and every other value, including the
            // default 0, uses the Hp layout. The four views looked up below must exist in
            // whichever layout is set, or the assignments throw.
            switch (_screenType)
            {
                case 0:
                    SetContentView(Resource.Layout.HpDisplayPalette);
                    break;
                case 1:
                    SetContentView(Resource.Layout.FlykiosDisplayPalette);
                    break;
                default:
                    SetContentView(Resource.Layout.HpDisplayPalette);
                    break;
            }
     
         var companyText = (Android.Widget.TextView)FindViewById(Resource.Id.HpCFDCompanyText);
            var nameText = (Android.Widget.TextView)FindViewById(Resource.Id.HpCFDNameText);
            var amountText = (Android.Widget.TextView)FindViewById(Resource.Id.HpCFDAmountText);
            var imageView = (Android.Widget.ImageView)FindViewById(Resource.Id.HpCFDImage);
            companyText.Text = !string.IsNullOrEmpty(_data.CompanyName)?_data.CompanyName:"";
            nameText.Text = !string.IsNullOrEmpty(_data.Name) ? _data.Name : "";
            // The amount is formatted as currency in the current culture only when it is positive,
            // so 12.5 shows as $12.50 under en-US. Zero or a negative amount leaves the field
            // blank.
            amountText.Text = _data.Amount > 0 ? _data.Amount.ToString("c") : "";
            // ImageUrl is matched as a keyword, not loaded as a URL. Unknown values and null fall
            // back to the QR code drawable.
            switch (_data.ImageUrl)
            {
                case "PrinozoQR":
                    imageView.SetImageResource(Resource.Drawable.qr_code);
                    break;
                case "PrinozoLogo":
                    imageView.SetImageResource(Resource.Drawable.logo);
                    break;
                case "ShoppingCart":
                    imageView.SetImageResource(Resource.Drawable.shopping_cart);
                    break;
                case "QuestionMark":
                    imageView.SetImageResource(Resource.Drawable.question_circle);
                    break;
                case "CheckMark":
                    imageView.SetImageResource(Resource.Drawable.check_mark);
                    break;
                default:
                    imageView.SetImageResource(Resource.Drawable.qr_code);
                    break;
            }

        }
    }

}
