// Stand-in for Xamarin.Forms' Android platform assembly (Xamarin.Forms.Platform.Android): Forms.Init
// and the headless platform it installs: the main thread's queue, Device.PlatformServices,
// Device.Info, the phone idiom, the system styles and the store behind Application.Properties. No
// drawing: sizes are Android's sp sizes and a rough text measure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>
		/// What Device.OpenUri was asked to open, in order (nothing is opened).
		/// </summary>
		public static List<Uri> OpenedUris { get; } = new List<Uri> ();

		public static void Init (global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			// Load Xamarin.Forms.Xaml before DependencyService's one-time scan of the loaded assemblies.
			Assembly xaml = typeof (Xamarin.Forms.Xaml.Extensions).Assembly;
			var queue = MainQueue.Main != null && MainQueue.Main.IsMainThread ? MainQueue.Main : MainQueue.Prepare ();
			Device.PlatformServices = new PlatformServices (queue);
			Device.Info = new ScreenInfo ();
			Device.SetIdiom (TargetIdiom.Phone);
			Device.SetFlags (new string [0]);
			DependencyService.RegisterSingleton<ISystemResourcesProvider> (new SystemResources ());
			DependencyService.RegisterSingleton<IDeserializer> (new PropertiesStore ());
		}

		class PlatformServices : IPlatformServices
		{
			static readonly HttpClient http = new HttpClient ();
			readonly MainQueue queue;

			public PlatformServices (MainQueue queue)
			{
				this.queue = queue;
			}

			public bool IsInvokeRequired => !queue.IsMainThread;

			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// The theme is always Light in this stub, whereas Xamarin.Forms on Android reads it
			/// from the device's night-mode setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread (Action action) => queue.Post (action);

			public Ticker CreateTicker () => new QueueTicker (queue);

			public Assembly [] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();

			public string GetHash (string input) => GetMD5Hash (input);

			public string GetMD5Hash (string input)
			{
				using (var md5 = MD5.Create ()) {
					var hex = new StringBuilder ();
					foreach (var b in md5.ComputeHash (Encoding.UTF8.GetBytes (input)))
						hex.Append (b.ToString ("x2"));
					return hex.ToString ();
				}
			}

			// Android's sizes in sp.
			public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size) {
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				default: return 14;
				}
			}

			public Color GetNamedColor (string name) => Color.Default;

			public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
			{
				var response = await http.GetAsync (uri, cancellationToken);
				if (!response.IsSuccessStatusCode)
					return null;
				return await response.Content.ReadAsStreamAsync ();
			}

			/// <summary>
			/// This stub throws, whereas Xamarin.Forms on Android returns a store backed by the
			/// app's isolated storage, so any code that saves files through Device.PlatformServices
			/// fails here.
			/// </summary>
			public IIsolatedStorageFile GetUserStoreForApplication () => throw new NotSupportedException ("no isolated storage in the headless host");

			/// <summary>
			/// The URI is only recorded in OpenedUris, whereas Xamarin.Forms on Android starts an
			/// activity to view it.
			/// </summary>
			public void OpenUriAction (Uri uri) => OpenedUris.Add (uri);

			public void StartTimer (TimeSpan interval, Func<bool> callback) => queue.StartTimer (interval, callback);

			public void QuitApplication () => queue.Quit ();

			// A rough measure: text at 0.6 em a character, one line high; other views 40 x 40.
			public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
			{
				// Xamarin.Forms on Android measures the view's native control, but this stub
				// estimates: for "Hello" at font size 14, width is 5 × 14 × 0.6 = 42 (capped at
				// widthConstraint) and height is 14 × 1.2 = 16.8.
				var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
				if (text == null && !(view is Label))
					return new SizeRequest (new Size (40, 40));
				var fontSize = (view as IFontElement)?.FontSize ?? 14;
				var width = Math.Min ((text ?? "").Length * fontSize * 0.6, widthConstraint);
				return new SizeRequest (new Size (width, fontSize * 1.2));
			}
		}

		class QueueTicker : Ticker
		{
			readonly MainQueue queue;
			bool enabled;

			public QueueTicker (MainQueue queue)
			{
				this.queue = queue;
			}

			protected override void EnableTimer ()
			{
				enabled = true;
				queue.PostDelayed (TimeSpan.FromMilliseconds (16), Tick);
			}

			protected override void DisableTimer () => enabled = false;

			void Tick ()
			{
				if (!enabled)
					return;
				SendSignals ();
				if (enabled)
					queue.PostDelayed (TimeSpan.FromMilliseconds (16), Tick);
			}
		}

		// A phone screen by default: 1080 x 1920 px at 2.625 px per unit. DEVICE_SCREEN=WIDTHxHEIGHT@DENSITY
		// (e.g. 1920x1200@1.5, a POS tablet 1280 units wide) starts the device with another screen.
		class ScreenInfo : DeviceInfo
		{
			readonly Size pixels = new Size (1080, 1920);
			readonly double density = 2.625;

			public ScreenInfo ()
			{
				var screen = Environment.GetEnvironmentVariable ("DEVICE_SCREEN")?.Split ('x', '@');
				if (screen?.Length == 3) {
					pixels = new Size (double.Parse (screen [0], CultureInfo.InvariantCulture), double.Parse (screen [1], CultureInfo.InvariantCulture));
					density = double.Parse (screen [2], CultureInfo.InvariantCulture);
				}
			}

			public override Size PixelScreenSize => pixels;

			public override Size ScaledScreenSize => new Size (PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

			public override double ScalingFactor => density;
		}

		// The keys of Device.Styles, with Android's text sizes.
		class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources ()
			{
				return new ResourceDictionary {
					[Device.Styles.TitleStyleKey] = TextStyle (24),
					[Device.Styles.SubtitleStyleKey] = TextStyle (16),
					[Device.Styles.BodyStyleKey] = TextStyle (16),
					[Device.Styles.CaptionStyleKey] = TextStyle (12),
					[Device.Styles.ListItemTextStyleKey] = TextStyle (16),
					[Device.Styles.ListItemDetailTextStyleKey] = TextStyle (14),
				};
			}

			static Style TextStyle (double fontSize)
			{
				return new Style (typeof (Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
			}
		}

		// Application.Properties, kept for the life of the process.
		class PropertiesStore : IDeserializer
		{
			static readonly Dictionary<string, object> saved = new Dictionary<string, object> ();

			public Task<IDictionary<string, object>> DeserializePropertiesAsync ()
			{
				lock (saved)
					return Task.FromResult<IDictionary<string, object>> (new Dictionary<string, object> (saved));
			}

			public Task SerializePropertiesAsync (IDictionary<string, object> properties)
			{
				lock (saved) {
					saved.Clear ();
					foreach (var p in properties)
						saved [p.Key] = p.Value;
				}
				return Task.CompletedTask;
			}
		}
	}
}
