// Stand-in for Xamarin.Essentials Connectivity (platform part): this host is online, so it reports Internet.
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }
}
