using System;
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// A gift card of the store server ("GiftCards"). The dates are nullable: a reload or redeem
    /// sends only LastUseTime.
    /// </summary>
    public class GiftCardDto
    {
        public GiftCardDto()
        {
            // Callers add transactions right after creating a card, so the list always exists.
            this.Transactions = new List<GiftCardTranDto>();
        }
        public string CardNumber { get; set; }
        public DateTime? ActivationTime { get; set; }
        public DateTime? LastUseTime { get; set; }
        public decimal CurrentBalance { get; set; }

        public virtual ICollection<GiftCardTranDto> Transactions { get; set; }
    }
}
