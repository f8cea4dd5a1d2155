namespace BrineRex.Peripherals
{
    /// <summary>
    /// Star printer models the app drives; the mPOP (printer with cash drawer) is the only one.
    /// </summary>
    public enum ModelIndex
    {
        MPOP
    }
}
