namespace BrineRex.Helpers
{
    /// <summary>
    /// PrintLine.align values; the lower-case names are what the print app reads.
    /// </summary>
    public enum IntentPrintAlignment
    {
        left,
        center
    }
}
