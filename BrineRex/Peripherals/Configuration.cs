using StarIoWrapper;

namespace BrineRex.Peripherals
{
    /// <summary>
    /// Star printer settings. The mPOP speaks StarPRNT.
    /// </summary>
    public static class Configuration
    {
        public static StarIoExtEmulation Emulation { get; } = StarIoExtEmulation.StarPRNT;
    }
}
