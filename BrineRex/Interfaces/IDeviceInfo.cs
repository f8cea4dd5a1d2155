namespace BrineRex.Interfaces
{
    /// <summary>
    /// Device services the platform registers with DependencyService: toasts, notifications, the
    /// device's identifiers and version, and closing the app.
    /// </summary>
    public interface IDeviceInfo
    {
        void ShortToast(string message);
        void LongToast(string message);
        string GetUniqueIdentifier();
        string GetExecutingAssemblyVersion();
        string GetIPAdrress();
        string GetExternalFileDir();
        void CloseApp();
        void PushNotification(string title, string message, string data = null);
        void PushErrorNotification(string message);
    }
}
