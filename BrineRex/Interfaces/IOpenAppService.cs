using System.Threading.Tasks;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Starts another app by package name and brings this app back after a payment app.
    /// </summary>
    public interface IOpenAppService
    {
        Task<bool> LaunchUriScheme(string stringUri);
        void ReturnToPRINOZOFromPaymentApp();
    }
}
