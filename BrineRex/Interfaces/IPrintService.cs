using System.Collections.Generic;
using System.Threading.Tasks;
using BrineRex.Helpers;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Network printers, the device's own print intent and the customer-facing displays.
    /// </summary>
    public interface IPrintService
    {
        Task<int> PrintAsync(string ipAddress, int port, IList<string> printLines);
        void PrintIntent(IList<string> printLines);
        void PrintVFD(string topText, string bottomText);
        void PrintViceVFD(string vfdJsonString);
        void PrintHPCFD(HPCFDdata data);
        void BackToMainScreen();
    }
}
