namespace BrineRex.DtoModels
{
    /// <summary>
    /// One day of the Business_Hours setting, kept as JSON with lower-case names, e.g.
    /// {"day":"Monday","start":"9:00"}.
    /// </summary>
    public class BusinessHours
    {
        public string day { get; set; }
        public string start { get; set; }
    }
}
