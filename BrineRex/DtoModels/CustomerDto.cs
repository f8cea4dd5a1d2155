/*
 * Plain customer record whose only logic is FullName. The constructor makes LastSaleOrderItems an
 * empty set, so it is not null on a new instance.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class CustomerDto
    {
        public CustomerDto()
        {
            this.LastSaleOrderItems = new HashSet<SaleOrderItemDto>();
        }

        public long Id { get; set; }
        public DateTime JoinedDate { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String FullName
        {
            get
            {
                // Null parts become empty, so FirstName "A" with no LastName gives "A ", and both
                // missing give a single space.
                return FirstName + " " + LastName;
            }
        }
        public String Phone { get; set; }
        public String EmailAddress { get; set; }
        public Boolean ReceiveCoupon { get; set; }
        public Decimal RewardPointRate { get; set; }
        public Decimal RewardPoints { get; set; }
        public int SalesCount { get; set; }
        public Decimal TotalSales { get; set; }
        public DateTime? LastPurchase { get; set; }
        public DateTime? LastVisit { get; set; }
        public String Notes { get; set; }
        public String SerialNo { get; set; }

        public virtual ICollection<SaleOrderItemDto> LastSaleOrderItems { get; set; }
    }
}
