// Stand-in for Xamarin.Forms' Android WebView renderer (headless): the page a WebView shows. When its source is
// set the page is loaded over HTTP and Navigated is raised (success or failure); its links are what a finger can
// tap: a tap raises Navigating with the link's URL and, unless the app cancels it, loads that page (which then
// becomes the view's source, as on a device). Script the app runs in the page is not run, only told (Ran).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public sealed class WebPage : IWebViewDelegate
	{
		static readonly HttpClient http = new HttpClient ();
		static readonly ConditionalWeakTable<WebView, WebPage> pages = new ConditionalWeakTable<WebView, WebPage> ();
		static readonly Regex anchor = new Regex ("<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		readonly WebView view;
		bool navigating;
		int loads;

		WebPage (WebView view)
		{
			this.view = view;
		}

		/// <summary>
		/// Raised with each script the app runs in a page (Eval, EvaluateJavaScriptAsync).
		/// </summary>
		public static event Action<string> Ran;

		public bool Loading { get; private set; }

		/// <summary>
		/// False after a load failed (and while the first one runs).
		/// </summary>
		public bool Loaded { get; private set; }

		/// <summary>
		/// The links of the loaded page: their text and URL.
		/// </summary>
		public List<(string Text, string Url)> Links { get; } = new List<(string, string)> ();

		/// <summary>
		/// The page of a web view that is shown, else null.
		/// </summary>
		public static WebPage Of (WebView view) => pages.TryGetValue (view, out var page) ? page : null;

		internal static void Attach (WebView view)
		{
			var page = new WebPage (view);
			pages.Add (view, page);
			view.PropertyChanged += (s, e) => {
				if (e.PropertyName == WebView.SourceProperty.PropertyName && !page.navigating)
					view.Source?.Load (page);
			};
			view.EvalRequested += (s, e) => Ran?.Invoke (e.Script);
			view.EvaluateJavaScriptRequested += script => {
				Ran?.Invoke (script);
				return Task.FromResult<string> (null);
			};
			view.Source?.Load (page);
		}

		/// <summary>
		/// A tap on a link of the page.
		/// </summary>
		public void Follow (string url)
		{
			var args = new WebNavigatingEventArgs (WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
			view.SendNavigating (args);
			if (!args.Cancel)
				((IWebViewDelegate)this).LoadUrl (url);
		}

		async void IWebViewDelegate.LoadUrl (string url)
		{
			int load = ++loads;
			Loading = true;
			string html = null;
			try {
				html = await http.GetStringAsync (url);
			} catch (Exception) {
			}
			if (load != loads)
				return;
			Loading = false;
			navigating = true;
			((IElementController)view).SetValueFromRenderer (WebView.SourceProperty, new UrlWebViewSource { Url = url });
			navigating = false;
			Show (url, html);
		}

		void IWebViewDelegate.LoadHtml (string html, string baseUrl) => Show (baseUrl, html);

		// Back on the main thread: the page's links (relative ones resolved against it), then Navigated.
		void Show (string url, string html)
		{
			Loaded = html != null;
			Links.Clear ();
			foreach (Match m in anchor.Matches (html ?? "")) {
				var href = WebUtility.HtmlDecode (m.Groups [1].Value);
				if (!href.Contains ("://") && Uri.TryCreate (url, UriKind.Absolute, out var at))
					href = new Uri (at, href).ToString ();
				Links.Add ((WebUtility.HtmlDecode (Regex.Replace (m.Groups [2].Value, "<[^>]*>", "")).Trim (), href));
			}
			view.SendNavigated (new WebNavigatedEventArgs (WebNavigationEvent.NewPage, view.Source, url, Loaded ? WebNavigationResult.Success : WebNavigationResult.Failure));
		}
	}
}
