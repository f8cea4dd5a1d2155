namespace BrineRex.DtoModels
{
    /// <summary>
    /// One store setting of the store server ("Settings"), e.g. Name "City".
    /// </summary>
    public class GabsSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
