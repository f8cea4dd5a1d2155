// Stand-in for Xamarin.Forms' Android platform assembly (Xamarin.Forms.Platform.Android): the
// activity that a MainActivity derives from, running the application headless: it starts it,
// enables what is shown (a web view gets its page, WebPage.cs), sends
// Appearing/Disappearing as the shown page changes, keeps the pages' alerts, action sheets and prompts
// open until answered, moves focus when asked, and handles the back button; Finish ends the app.
// Nothing is drawn: the host reads the pages themselves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		Xamarin.Forms.Application application;
		List<Page> shown = new List<Page> ();
		readonly ConditionalWeakTable<VisualElement, object> enabled = new ConditionalWeakTable<VisualElement, object> ();
		VisualElement focused;
		bool refreshing, refreshAgain, refreshPosted;

		/// <summary>
		/// The open alerts, action sheets and prompts, the newest last.
		/// </summary>
		public List<PageDialog> Dialogs { get; } = new List<PageDialog> ();

		protected void LoadApplication (Xamarin.Forms.Application application)
		{
			this.application = application;
			MessagingCenter.Subscribe<Page, AlertArguments> (this, Page.AlertSignalName, (page, a) => {
				var buttons = a.Accept == null ? new [] { a.Cancel } : new [] { a.Accept, a.Cancel };
				Open (page, new PageDialog ("alert", a.Title, a.Message, buttons, b => a.SetResult (b == a.Accept && a.Accept != null)));
			});
			MessagingCenter.Subscribe<Page, ActionSheetArguments> (this, Page.ActionSheetSignalName, (page, a) => {
				var buttons = new List<string> ();
				if (a.Destruction != null)
					buttons.Add (a.Destruction);
				buttons.AddRange (a.Buttons);
				if (a.Cancel != null)
					buttons.Add (a.Cancel);
				Open (page, new PageDialog ("sheet", a.Title, null, buttons, b => a.SetResult (b)));
			});
			MessagingCenter.Subscribe<Page, PromptArguments> (this, Page.PromptSignalName, (page, a) => {
				PageDialog d = null;
				d = new PageDialog ("prompt", a.Title, a.Message, new [] { a.Accept, a.Cancel }, b => a.SetResult (b == a.Accept ? d.Text ?? "" : null)) {
					Placeholder = a.Placeholder,
					Text = a.InitialValue,
				};
				Open (page, d);
			});
			application.DescendantAdded += (s, e) => PostRefresh ();
			application.DescendantRemoved += (s, e) => PostRefresh ();
			application.ModalPushed += (s, e) => PostRefresh ();
			application.ModalPopped += (s, e) => PostRefresh ();
			application.PropertyChanged += (s, e) => PostRefresh ();
			MainQueue.Main.Idle += Refresh;
			// As the activity's OnStart would, once OnCreate has returned.
			MainQueue.Main.Post (() => {
				application.SendStart ();
				Refresh ();
			});
		}

		/// <summary>
		/// The page on top: the top modal page, or else the main page.
		/// </summary>
		public Page TopPage => application.NavigationProxy.ModalStack.LastOrDefault () ?? application.MainPage;

		/// <summary>
		/// The app's only activity finishing ends the app: the main queue stops.
		/// </summary>
		public override void Finish ()
		{
			base.Finish ();
			MainQueue.Main.Quit ();
		}

		public virtual void OnBackPressed ()
		{
			if (Dialogs.Count > 0) {
				var d = Dialogs [Dialogs.Count - 1];
				d.Answer (d.Buttons [d.Buttons.Count - 1]);
				return;
			}
			if (application.NavigationProxy.ModalStack.Count > 0) {
				if (!TopPage.SendBackButtonPressed ())
					application.MainPage.Navigation.PopModalAsync ();
				return;
			}
			application.MainPage?.SendBackButtonPressed ();
		}

		void Open (Page page, PageDialog dialog)
		{
			if (!Belongs (page))
				return;
			dialog.close = () => Dialogs.Remove (dialog);
			Dialogs.Add (dialog);
		}

		bool Belongs (Element element)
		{
			while (element.RealParent != null)
				element = element.RealParent;
			return element == application || application.NavigationProxy.ModalStack.Contains (element);
		}

		void PostRefresh ()
		{
			if (refreshPosted)
				return;
			refreshPosted = true;
			MainQueue.Main.Post (() => {
				refreshPosted = false;
				Refresh ();
			});
		}

		// Enables every element of the app's pages and sends Appearing/Disappearing for the pages
		// that became shown or hidden since the last time.
		void Refresh ()
		{
			if (refreshing) {
				refreshAgain = true;
				return;
			}
			refreshing = true;
			try {
				do {
					refreshAgain = false;
					foreach (var root in new [] { application.MainPage }.Concat (application.NavigationProxy.ModalStack))
						if (root != null)
							foreach (var e in WithCells (root).ToList ())
								if (e is VisualElement v && !enabled.TryGetValue (v, out _)) {
									enabled.Add (v, null);
									v.FocusChangeRequested += OnFocusChangeRequested;
									v.IsPlatformEnabled = true;
									if (v is ListView list)
										list.TemplatedItems.CollectionChanged += (s, a) => PostRefresh ();
									if (v is WebView web)
										WebPage.Attach (web);
								}
					var now = new List<Page> ();
					AddShown (TopPage, now);
					var before = shown;
					shown = now;
					foreach (var p in before.Where (p => !now.Contains (p)).Reverse ())
						p.SendDisappearing ();
					foreach (var p in now.Where (p => !before.Contains (p)))
						p.SendAppearing ();
				} while (refreshAgain);
			} finally {
				refreshing = false;
			}
		}

		static void AddShown (Page page, List<Page> list)
		{
			if (page == null)
				return;
			list.Add (page);
			if (page is FlyoutPage flyout) {
				AddShown (flyout.Flyout, list);
				AddShown (flyout.Detail, list);
			} else if (page is IPageContainer<Page> container) {
				AddShown (container.CurrentPage, list);
			}
		}

		// An element and its descendants, with the views of the cells a list view keeps (a recycling
		// list makes new cells each time they are asked for, so they are left out).
		static IEnumerable<Element> WithCells (Element root)
		{
			foreach (var e in new [] { root }.Concat (root.Descendants ())) {
				yield return e;
				if (e is ListView list && list.CachingStrategy == ListViewCachingStrategy.RetainElement)
					foreach (var cell in list.TemplatedItems.OfType<ViewCell> ().Where (c => c.View != null))
						foreach (var inner in WithCells (cell.View))
							yield return inner;
			}
		}

		void OnFocusChangeRequested (object sender, VisualElement.FocusRequestArgs args)
		{
			var element = (VisualElement)sender;
			if (args.Focus && focused != element) {
				focused?.SetValue (VisualElement.IsFocusedPropertyKey, false);
				focused = element;
			} else if (!args.Focus && focused == element) {
				focused = null;
			}
			element.SetValue (VisualElement.IsFocusedPropertyKey, args.Focus);
			args.Result = true;
		}
	}

	/// <summary>
	/// An open alert, action sheet or prompt: Answer with one of its buttons (a prompt's Text is what
	/// was typed into it).
	/// </summary>
	public sealed class PageDialog
	{
		internal Action close;
		readonly Action<string> result;

		internal PageDialog (string kind, string title, string message, IList<string> buttons, Action<string> result)
		{
			Kind = kind;
			Title = title;
			Message = message;
			Buttons = buttons.Where (b => b != null).ToList ();
			this.result = result;
		}

		/// <summary>
		/// "alert", "sheet" or "prompt".
		/// </summary>
		public string Kind { get; }

		public string Title { get; }

		public string Message { get; }

		public IReadOnlyList<string> Buttons { get; }

		public string Placeholder { get; internal set; }

		public string Text { get; set; }

		public void Answer (string button)
		{
			if (!Buttons.Contains (button))
				throw new ArgumentException ($"no button \"{button}\" in {Kind} \"{Title}\"");
			close ();
			result (button);
		}
	}
}
