using System.Collections.Generic;
using System.Threading.Tasks;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Sends text lines to a paired Bluetooth printer.
    /// </summary>
    public interface IPosxService
    {
        Task PrintAsync(IList<string> printLines);
    }
}
