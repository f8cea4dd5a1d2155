using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// A print job sent as JSON by the salon web pages, with lower-case names as in the JSON. An
    /// empty ip leaves the choice of printer to the app's settings.
    /// </summary>
    public class CustomPrintData
    {
        public string ip { get; set; }
        public List<CustomPrintLine> lines { get; set; }
    }

    /// <summary>
    /// One line of a CustomPrintData job. align is "center", "right" or left; size is "2h", "2w",
    /// "4square" or normal; type "cashdrawer" opens the drawer instead of printing.
    /// </summary>
    public class CustomPrintLine
    {
        public string align { get; set; }
        public string size { get; set; }
        public string text { get; set; }
        public string type { get; set; }
    }
}
