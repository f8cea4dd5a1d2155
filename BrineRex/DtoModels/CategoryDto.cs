using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class CategoryDto
    {
        public CategoryDto()
        {
            ListProducts = new HashSet<ListProductDto>();
            Modifiers = new HashSet<ModifierDto>();
        }
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Tile colour as a colour string such as "#1e8baa"; the XAML binds it to BackgroundColor.
        /// </summary>
        public string CatColor { get; set; }

        public virtual ICollection<ListProductDto> ListProducts { get; set; }
        public virtual ICollection<ModifierDto> Modifiers { get; set; }
    }
}
