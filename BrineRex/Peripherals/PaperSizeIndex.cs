namespace BrineRex.Peripherals
{
    /// <summary>
    /// Receipt paper size. The platform uses the number as the text wrap width in printer dots
    /// (8 dots per mm: 48, 72 and 104 mm of print width) and keys its font tables by SMALL,
    /// MEDIUM, LARGE and BODY, so those four must stay distinct. No code shows BODY's width; 512
    /// only keeps it distinct. TwoInch is the same value as SMALL.
    /// </summary>
    public enum PaperSizeIndex
    {
        SMALL = 384,
        MEDIUM = 576,
        LARGE = 832,
        BODY = 512,
        TwoInch = SMALL
    }
}
