// Stand-in for an Android device with the app installed: starts the app's MainLauncher activity,
// prints the screen as text after each change, and reads commands from standard input:
//   tap <text>                 a button, toolbar item, list row, tappable label, switch ("switch 1"), "menu"
//   type <entry> <text>        into an entry named by placeholder, number (#1) or "quoted name"; with a prompt open: type <text>
//   enter <entry>              the keyboard's return key on that entry (Completed)
//   pick <picker> <item>       a picker's item (by title or #n); a date or time for date/time pickers
//   answer <button>            the newest open alert, action sheet or prompt
//   back | show | wait <text> | quit
//   up                         the navigation bar's back arrow: pops the page, also one that keeps the back button
// Usage: AndroidHost [app.dll | assembly name]   (default: the Android head, BrineRex.Droid)
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace AndroidHost
{
	static class Program
	{
		static int Main (string [] args)
		{
			// The app: the Android head referenced by this project, or an assembly given on the command line.
			var app = args.Length > 0 ? args [0] : "BrineRex.Droid";
			AppDriver driver;
			try {
				var assembly = app.EndsWith (".dll", StringComparison.OrdinalIgnoreCase) ? LoadFrom (Path.GetFullPath (app)) : Assembly.Load (app);
				driver = AppDriver.Start (AppDriver.FindMainLauncher (assembly));
			} catch (Exception e) {
				Console.Error.WriteLine (e);
				return 1;
			}
			driver.ScreenChanged += text => Console.WriteLine ("\n" + text);
			Console.WriteLine ("\n" + driver.Screen ());
			string line;
			while (driver.Running && (line = Console.ReadLine ()) != null && line.Trim () != "quit") {
				try {
					var output = driver.Do (line);
					if (output != null)
						Console.WriteLine ("\n" + output);
				} catch (Exception e) when (driver.Running) {
					Console.WriteLine ("error: " + e.Message);
				} catch (Exception) {
					// The app has ended: told below.
				}
			}
			// The app ending itself (its activity finished, e.g. after first-run setup) is no error; a crash is.
			bool ended = !driver.Running;
			driver.Dispose ();
			if (driver.Crash != null) {
				Console.Error.WriteLine (driver.Crash);
				return 1;
			}
			if (ended)
				Console.WriteLine ("\nthe app has ended");
			return 0;
		}

		// Loads the app from its folder; what this host already has (Forms, the stand-ins) stays shared.
		static Assembly LoadFrom (string path)
		{
			var resolver = new AssemblyDependencyResolver (path);
			var folder = Path.GetDirectoryName (path);
			AssemblyLoadContext.Default.Resolving += (context, name) => {
				var file = resolver.ResolveAssemblyToPath (name) ?? Path.Combine (folder, name.Name + ".dll");
				return File.Exists (file) ? context.LoadFromAssemblyPath (file) : null;
			};
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => {
				var file = resolver.ResolveUnmanagedDllToPath (name);
				return file != null ? System.Runtime.InteropServices.NativeLibrary.Load (file) : IntPtr.Zero;
			};
			return AssemblyLoadContext.Default.LoadFromAssemblyPath (path);
		}
	}
}
