using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// A group of add-ons of a listing. AddOnType is "RadioButton" (pick one) or "CheckBox"
    /// (pick any).
    /// </summary>
    public class AddOnGroupDto
    {
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public string AddOnType { get; set; }
        public virtual ICollection<AddOnItemDto> AddOnItems { get; set; }
    }
}
