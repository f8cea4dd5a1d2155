using System;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Raises SchedulePrint at the times web orders are to be printed.
    /// </summary>
    public interface ITiming
    {
        event Action<DateTime> SchedulePrint;
    }
}
