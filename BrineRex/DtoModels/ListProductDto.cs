/*
 * Groups several priced ProductDto variants under one listed item and works out a lowest price and
 * a total stock figure from its Products collection each time they are read. Products and
 * Categories start as empty sets, while Modifiers and AddonGroups stay null until they are
 * assigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrineRex.DtoModels
{
    public class ListProductDto
    {
        public ListProductDto()
        {
            Products = new HashSet<ProductDto>();
            Categories = new HashSet<CategoryDto>();
        }
        public long Id { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public string ImageUri { get; set; }
        public string Details { get; set; }        
        public bool Active { get; set; }
        public bool NonInventory { get; set; }
        public bool Customizable { get; set; }
        public bool IsGiftCard { get; set; }
        public string PrinterName { get; set; }
        /// <summary>
        /// Sorts Products by Price and takes the first one, so prices of 4.50 and 3.25 give 3.25,
        /// and an empty set gives 0.
        /// </summary>
        public decimal LowestPrice
        {
            get
            {
                ProductDto minPriceProduct = Products.OrderBy(x => x.Price).FirstOrDefault();

                if (minPriceProduct != null)
                {
                    return minPriceProduct.Price;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Sums QOH over Products each time it is read, so an empty set gives 0.
        /// </summary>
        public decimal AvailableQuantity
        {
            get
            {
                return Products.Sum(x => x.QOH);
            }
        }
        public virtual ICollection<ProductDto> Products { get; set; }
        public virtual ICollection<CategoryDto> Categories { get; set; }
        public virtual ICollection<ModifierDto> Modifiers { get; set; }
        public virtual ICollection<AddOnGroupDto> AddonGroups { get; set; }
    }
}
