namespace BrineRex.Helpers
{
    /// <summary>
    /// Names of store settings (GabsSetting.Name); compared through ToString(), so the names must
    /// match the server's.
    /// </summary>
    public enum PrinozoSettingName
    {
        Store_Key,
        Is_Gratuity_Auto_Charge,
        Gratuity_Auto_Charge_Base,
        Gratuity_Auto_Charge_Rate,
        Business_Hours,
        FullCloudStorage,
        Full_Turn_Amount,
        SurchargeRate,
        Turn_Count_Option
    }
}
