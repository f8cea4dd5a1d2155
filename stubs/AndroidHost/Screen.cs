// Stand-in for the Android device's display: reads what the app shows (the top page, its controls,
// open dialogs) into text lines, and keeps what a finger could do with each item. Runs on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
	/// <summary>
	/// One thing on the screen: its text, its key (what a command names it by), and what a tap does.
	/// </summary>
	sealed class Item
	{
		public string Text, Key;
		public Element Element;
		public Action Tap;
		public int Line;
		public bool Hidden;
	}

	sealed class Screen
	{
		public readonly List<Item> Items = new List<Item> ();
		public readonly List<InputView> Inputs = new List<InputView> ();
		public readonly List<View> Pickers = new List<View> ();
		public PageDialog Dialog;
		readonly List<string> head = new List<string> ();
		readonly List<string> tail = new List<string> ();
		int line;
		bool hidden;

		public Screen (FormsAppCompatActivity activity, IEnumerable<string> notes)
		{
			var titles = new List<string> ();
			var toolbar = new List<Item> ();
			var top = activity.TopPage;
			var content = Descend (top, titles, toolbar);
			head.Add ("== " + string.Join (" > ", titles.Where (t => !string.IsNullOrEmpty (t)))
				+ (top != null && top != Xamarin.Forms.Application.Current?.MainPage ? " (modal)" : "")
				+ (content?.IsBusy == true ? " (busy)" : "") + " ==");
			foreach (var t in toolbar)
				Add (t);
			NewLine ();
			if (content is ContentPage page)
				Walk (page.Content);
			foreach (var d in activity.Dialogs) {
				Dialog = d;
				var text = $"!! {d.Kind} \"{d.Title}\"" + (string.IsNullOrEmpty (d.Message) ? "" : ": " + d.Message);
				if (d.Kind == "prompt")
					text += $"  [{d.Placeholder}: {d.Text}]";
				tail.Add (text + "  " + string.Join (" ", d.Buttons.Select (b => "[" + b + "]")));
			}
			foreach (var n in notes)
				tail.Add ("~ " + n);
		}

		public string Text => string.Join ("\n", head.Concat (Items.Where (i => !i.Hidden).GroupBy (i => i.Line)
			.Select (g => string.Join ("  ", g.Select (i => i.Text)))).Concat (tail));

		Page Descend (Page page, List<string> titles, List<Item> toolbar)
		{
			if (page == null)
				return null;
			foreach (var t in page.ToolbarItems.Where (t => !string.IsNullOrEmpty (t.Text))) {
				var item = t;
				toolbar.Add (new Item { Text = "<" + t.Text + ">" + (t.IsEnabled ? "" : " (disabled)"), Key = t.Text, Tap = Enabled (t.IsEnabled, t.Text, () => ((IMenuItemController)item).Activate ()) });
			}
			if (page is FlyoutPage flyout) {
				toolbar.Add (new Item { Text = "<menu>", Key = "menu", Tap = () => flyout.IsPresented = !flyout.IsPresented });
				titles.Add (page.Title);
				return Descend (flyout.IsPresented ? flyout.Flyout : flyout.Detail, titles, toolbar);
			}
			if (page is NavigationPage nav) {
				titles.AddRange (nav.Pages.Take (nav.StackDepth - 1).Select (p => p.Title));
				return Descend (nav.CurrentPage, titles, toolbar);
			}
			if (page is MultiPage<Page> tabs) {
				foreach (var child in tabs.Children) {
					var tab = child;
					toolbar.Add (new Item { Text = tab == tabs.CurrentPage ? "<[" + tab.Title + "]>" : "<" + tab.Title + ">", Key = tab.Title, Tap = () => tabs.CurrentPage = tab });
				}
				return Descend (tabs.CurrentPage, titles, toolbar);
			}
			titles.Add (page.Title);
			return page;
		}

		void NewLine () => line++;

		Item Add (Item item)
		{
			item.Line = line;
			item.Hidden = hidden;
			Items.Add (item);
			return item;
		}

		void Add (string text, string key, Element element, Action tap)
		{
			if (!string.IsNullOrEmpty (text))
				Add (new Item { Text = text, Key = key, Element = element, Tap = tap });
		}

		static Action Enabled (bool enabled, string name, Action tap)
		{
			return enabled ? tap : () => throw new AppDriver.Missing ($"\"{name}\" is disabled");
		}

		// What a tap on the view does: the nearest tap gesture on it or around it (within its page or row).
		static Action TapOf (Element element)
		{
			for (var e = element; e is View view; e = e.Parent) {
				var tap = view.GestureRecognizers.OfType<TapGestureRecognizer> ().FirstOrDefault ();
				if (tap != null)
					return () => tap.SendTapped (view);
			}
			return null;
		}

		void Walk (Element element)
		{
			if (element == null || element is VisualElement v && !v.IsVisible)
				return;
			switch (element) {
			case Label label:
				var text = (label.Text ?? label.FormattedText?.ToString ())?.Replace ("\n", " ");
				Add (text, text, label, TapOf (label));
				break;
			case Button button:
				Add ("(" + button.Text + ")" + (button.IsEnabled ? "" : " (disabled)"), button.Text, button, Enabled (button.IsEnabled, button.Text, button.SendClicked));
				break;
			case ImageButton image:
				var name = image.AutomationId ?? (image.Source as FileImageSource)?.File;
				Add ("(" + name + ")", name, image, Enabled (image.IsEnabled, name, image.SendClicked));
				break;
			case InputView input:
				Inputs.Add (input);
				var shown = input is Entry entry && entry.IsPassword ? new string ('*', input.Text?.Length ?? 0) : input.Text;
				Add ($"[#{Inputs.Count} {input.Placeholder}: {shown}]", input.Placeholder, input, TapOf (input) ?? (() => input.Focus ()));
				break;
			case Picker picker:
				Pickers.Add (picker);
				Add ($"{{#{Pickers.Count} {picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items [picker.SelectedIndex] : "")}}}", picker.Title, picker, null);
				break;
			case DatePicker date:
				Pickers.Add (date);
				Add ($"{{#{Pickers.Count} date: {date.Date.ToString (date.Format)}}}", "date", date, null);
				break;
			case TimePicker time:
				Pickers.Add (time);
				Add ($"{{#{Pickers.Count} time: {DateTime.Today.Add (time.Time).ToString (time.Format)}}}", "time", time, null);
				break;
			case Switch toggle:
				var switches = Items.Count (i => i.Element is Switch) + 1;
				Add ($"<switch {switches}: {(toggle.IsToggled ? "on" : "off")}>", "switch " + switches, toggle, Enabled (toggle.IsEnabled, "switch " + switches, () => toggle.IsToggled = !toggle.IsToggled));
				break;
			case CheckBox check:
				var checks = Items.Count (i => i.Element is CheckBox) + 1;
				Add ($"<check {checks}: {(check.IsChecked ? "on" : "off")}>", "check " + checks, check, Enabled (check.IsEnabled, "check " + checks, () => check.IsChecked = !check.IsChecked));
				break;
			case ActivityIndicator busy:
				Add (busy.IsRunning ? "(busy)" : null, null, busy, null);
				break;
			case Image picture:
				var tapPicture = TapOf (picture);
				var file = (picture.Source as FileImageSource)?.File ?? (picture.Source as UriImageSource)?.Uri?.ToString () ?? "image";
				Add (tapPicture != null ? "[" + file + "]" : null, file, picture, tapPicture);
				break;
			case WebView web:
				var site = WebPage.Of (web);
				Add ("[web: " + ((web.Source as UrlWebViewSource)?.Url ?? "html") + "]" + (site?.Loading == true ? " (loading)" : site?.Loaded == false ? " (not loaded)" : ""), null, web, null);
				foreach (var (link, url) in site?.Links ?? new List<(string, string)> ()) {
					NewLine ();
					Add ("[link: " + link + "]", link, web, () => site.Follow (url));
				}
				break;
			case ListView list:
				Rows (list);
				break;
			case Grid grid:
				int row = -1;
				foreach (var child in grid.Children.OrderBy (Grid.GetRow).ThenBy (Grid.GetColumn)) {
					if (Grid.GetRow (child) != row)
						NewLine ();
					row = Grid.GetRow (child);
					Walk (child);
				}
				NewLine ();
				break;
			case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
				NewLine ();
				foreach (var child in stack.Children)
					Walk (child);
				NewLine ();
				break;
			default:
				foreach (var child in ((IElementController)element).LogicalChildren) {
					NewLine ();
					Walk (child);
				}
				break;
			}
		}

		void Rows (ListView list)
		{
			Walk (list.HeaderElement);
			NewLine ();
			ITemplatedItemsList<Cell> cells = list.TemplatedItems;
			if (list.IsGroupingEnabled) {
				for (int g = 0; g < cells.Count; g++) {
					var group = cells.GetGroup (g);
					Add (new Item { Text = "# " + CellText (group.HeaderContent, null) });
					NewLine ();
					for (int i = 0; i < group.Count; i++)
						Row (list, group [i], g, i);
				}
			} else {
				for (int i = 0; i < cells.Count; i++)
					Row (list, cells [i], -1, i);
			}
			Walk (list.FooterElement);
			NewLine ();
		}

		void Row (ListView list, Cell cell, int group, int index)
		{
			Action tap = null;
			if (cell.IsEnabled)
				tap = group < 0 ? () => list.NotifyRowTapped (index, cell) : (Action)(() => list.NotifyRowTapped (group, index, cell));
			var text = CellText (cell, tap);
			Add (new Item { Text = "- " + text, Key = text, Element = cell, Tap = tap });
			NewLine ();
		}

		// The text of a cell; a view cell's own items stay findable (hidden), a tap on them taps the row
		// unless they have a tap of their own.
		string CellText (Cell cell, Action rowTap)
		{
			switch (cell) {
			case TextCell text:
				return string.IsNullOrEmpty (text.Detail) ? text.Text : text.Text + " | " + text.Detail;
			case SwitchCell toggle:
				return toggle.Text + (toggle.On ? " [on]" : " [off]");
			case EntryCell entry:
				return entry.Label + ": " + entry.Text;
			case ViewCell view:
				int first = Items.Count;
				bool wasHidden = hidden;
				hidden = true;
				Walk (view.View);
				hidden = wasHidden;
				var own = Items.Skip (first).ToList ();
				foreach (var i in own)
					i.Tap = i.Tap ?? rowTap;
				return string.Join (" | ", own.Select (i => i.Text));
			default:
				return cell?.ToString ();
			}
		}
	}
}
