using System.Threading.Tasks;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Hands a POSLink request (COMM, MANAGE, PAYMENT, BATCH, REPORT ...) as JSON to the platform
    /// and returns the JSON reply.
    /// </summary>
    public interface IPoslink
    {
        Task<string> SendRequest(string requestType, string req);
    }
}
