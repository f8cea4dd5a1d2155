namespace BrineRex
{
    /// <summary>
    /// Values of App.BusinessType.
    /// </summary>
    public static class OrderBusinessTypes
    {
        public const string DineIn = "DineIn";
    }
}
