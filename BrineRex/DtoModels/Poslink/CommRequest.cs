/*
 * Holds connection settings as strings, with CommPort kept as text, plus a proxy switch that
 * defaults to false.
 */
namespace BrineRex.DtoModels.Poslink
{
    public class CommRequest
    {
        public string CommType { get; set; }
        public string CommIP { get; set; }
        public string CommPort { get; set; }
        public string Host { get; set; }
        public bool EnableProxy { get; set; }
    }
}
