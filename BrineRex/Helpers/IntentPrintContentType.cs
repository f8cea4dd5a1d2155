namespace BrineRex.Helpers
{
    /// <summary>
    /// PrintLine.contentType values; the lower-case names are what the print app reads.
    /// </summary>
    public enum IntentPrintContentType
    {
        text,
        barcode,
        qrcode
    }
}
