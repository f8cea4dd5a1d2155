namespace BrineRex.Payment
{
    /// <summary>
    /// The card terminal model chosen in the terminal settings (App.TerminalType). Settings store
    /// and compare it by name, so the numbers carry no meaning.
    /// </summary>
    public enum PaymentTerminalType
    {
        Pax_S_Series,
        Pax_S_Series_WP,
        Pax_S80_Series,
        Pax_A_Series,
        Pax_A_Series_NP,
        Pax_A_Series_EX,
        Pax_E_Series,
        Pax_AR_Series,
        Dejavoo_Vega,
        Dejavoo_P_Series,
        Exadigm_G_Series,
        Bluebamboo_N910
    }
}
