namespace BrineRex.Peripherals
{
    /// <summary>
    /// Platform helpers handed to the App constructor. The app only keeps it (App.PlatformDepends)
    /// and calls nothing on it yet.
    /// </summary>
    public interface IPlatformDepends
    {
    }
}
