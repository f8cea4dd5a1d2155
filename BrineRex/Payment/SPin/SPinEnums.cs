namespace BrineRex.Payment.SPin
{
    // Their names are the PaymentType, TransType and PrintReceipt texts of the SPIn requests.

    public enum SPinPaymentType
    {
        Credit,
        Debit
    }

    public enum SPinTransType
    {
        Sale,
        Return,
        Void,
        TipAdjust,
        Settle,
        Report,
        Status
    }

    public enum SPinPrintReceipt
    {
        No,
        Merchant,
        Both
    }
}
