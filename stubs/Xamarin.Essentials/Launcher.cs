// Stand-in for Xamarin.Essentials Launcher (platform part): no other app to open here, so each request is
// kept in Opened and raised through OpenRequested for the host to show.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static readonly List<Uri> Opened = new List<Uri>();

        public static event Action<Uri> OpenRequested;

        public static Task OpenAsync(Uri uri)
        {
            lock (Opened)
                Opened.Add(uri);
            OpenRequested?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
