/*
 * Lists eight printer emulation modes, with None as the default zero value.
 */
namespace StarIoWrapper {
    public enum StarIoExtEmulation { None, StarPRNT, StarLine, StarGraphic, EscPos, EscPosMobile, StarDotImpact, StarPRNTL }
}
