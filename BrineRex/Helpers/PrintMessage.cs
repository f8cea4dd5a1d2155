/*
 * Holds a print job as a set of lines, each with its text and layout settings; neither class does
 * more than store values.
 */
using System.Collections.Generic;

namespace BrineRex.Helpers
{
    public class PrintMessage
    {
        public PrintMessage()
        {
            PrintLines = new HashSet<PrintLine>();
        }

        public ICollection<PrintLine> PrintLines { get; set; }

    }

    public class PrintLine
    {
        /// <summary>
        /// A new line defaults to text content, one column and left alignment, stored as enum-name
        /// strings; fontSize stays null until set.
        /// </summary>
        public PrintLine()
        {
            contentType = IntentPrintContentType.text.ToString();
            columns = 1;
            align = IntentPrintAlignment.left.ToString();
        }
        public string content { get; set; }
        public FontSize fontSize { get; set; }
        public string contentType { get; set; }
        public string align { get; set; }
        public int columns { get; set; }
    }

    public class FontSize
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
