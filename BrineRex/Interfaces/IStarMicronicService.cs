using BrineRex.Helpers;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// A Bluetooth Star printer and the cash drawer behind it.
    /// </summary>
    public interface IStarMicronicService
    {
        void OpenCashDrawer();
        void PrintReceipt(PrintMessage message, bool openCashDrawer);
    }
}
