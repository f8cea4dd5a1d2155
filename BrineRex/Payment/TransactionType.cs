namespace BrineRex.Payment
{
    /// <summary>
    /// Transaction kind of a RequestPayment; its name, with underscores as spaces, is the "type"
    /// sent to the gateway.
    /// </summary>
    public enum TransactionType
    {
        Sale
    }

    /// <summary>
    /// Card processor of a RequestAction; its name, with underscores as spaces, is the
    /// "processor" sent to the gateway.
    /// </summary>
    public enum PaymentProcessor
    {
        TSYS
    }
}
