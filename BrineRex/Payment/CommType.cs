namespace BrineRex.Payment
{
    /// <summary>
    /// How POSLink reaches the terminal. The name goes out as CommRequest.CommType.
    /// </summary>
    public enum CommType
    {
        USB,
        AIDL
    }
}
