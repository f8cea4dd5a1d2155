/*
 * Plain data holder for a gift card: number, activation and last-use times, transaction count,
 * balance and transaction list.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.PrinozoGiftCard
{
    public class GiftCard
    {
        /// <summary>
        /// A new card starts with an empty number and an empty transaction list rather than nulls.
        /// </summary>
        public GiftCard()
        {
            CardNumber = string.Empty;
            Transactions = new List<GiftCardTran>();
        }

        public string CardNumber { get; set; }
        public DateTime ActivationTime { get; set; }
        public DateTime LastUseTime { get; set; }        
        public int TransCount { get; set; }
        public decimal Balance { get; set; }

        public virtual List<GiftCardTran> Transactions { get; set; }
    }
}
