namespace BrineRex.Helpers
{
    /// <summary>
    /// Images of the customer display. The name goes into HPCFDdata.ImageUrl, and the Android side
    /// picks the picture by that name, so the names must not change.
    /// </summary>
    public enum CFDEnum
    {
        PrinozoQR,
        PrinozoLogo,
        ShoppingCart,
        QuestionMark,
        CheckMark
    }
}
