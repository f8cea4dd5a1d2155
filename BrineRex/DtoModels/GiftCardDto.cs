using System;
using System.Collections.Generic;
using System.Linq;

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
        // The server's balance when it sends one; else the sum of the transactions (a card built here with one Reload: the amount loaded).
        public decimal CurrentBalance { get => currentBalance ?? Transactions?.Sum(t => t.Amount) ?? 0; set => currentBalance = value; }
        decimal? currentBalance;

        public virtual ICollection<GiftCardTranDto> Transactions { get; set; }
    }
}
