/*
 * Body of the tip-adjust call, with the record's transaction ID and the new tip as a string, both
 * nested under TipAdjust.
 */
namespace BrineRex.Payment.Teamsable
{
	public class TipAdjustRequest
	{
		public TipAdjustRequest()
		{
			TipAdjust = new TipAdjust();
		}
		public TipAdjust TipAdjust { get; set; }
	}

	public class TipAdjust
	{
		public string Tip { get; set; }

		public string TransactionID { get; set; }
	}
}
