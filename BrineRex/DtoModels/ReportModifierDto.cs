/*
 * Modifier row for reports; unlike ModifierDto, Name is stored rather than built from Note and
 * Price.
 */
using BrineRex.DtoModels;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class ReportModifierDto
    {
        public ReportModifierDto()
        {

        }

        public string Note { get; set; }
        public decimal Price { get; set; }
        public string Name { get; set; }
    }
}
