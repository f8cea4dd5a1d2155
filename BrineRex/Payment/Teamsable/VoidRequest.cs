/*
 * Body of the void call, nested under Void. Amounts are strings, and a ReasonCode of zero is left
 * out when serialized.
 */
using System;
namespace BrineRex.Payment.Teamsable
{
	public class VoidRequest
	{
		public VoidRequest()
		{
			Void = new Void();
		}
        public Void Void { get; set; }
	}

	public class Void
    {
		public string Amount { get; set; }
		public string TransactionID { get; set; }
        public int ReasonCode { get; set; }
		public string orderID { get; set; }
	}
}
