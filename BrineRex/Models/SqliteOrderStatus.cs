namespace BrineRex.Models
{
    /// <summary>
    /// Stored as a number in SqliteSaleOrder.OrderStatus, so the order of the values must not change.
    /// </summary>
    public enum SqliteOrderStatus
    {
        Pending,
        Paid
    }
}
