namespace BrineRex.Peripherals
{
    /// <summary>
    /// Receipt language. The platform keys its font tables by ENGLISH and SPANISH; English is the
    /// same value as ENGLISH.
    /// </summary>
    public enum LanguageIndex
    {
        ENGLISH,
        SPANISH,
        English = ENGLISH
    }
}
