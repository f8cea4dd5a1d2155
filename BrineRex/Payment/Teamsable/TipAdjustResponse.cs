/*
 * Reply of the tip-adjust call. The constructor pre-creates the details so that nested
 * initializers can fill in error results, and an error of "0" means success.
 */
namespace BrineRex.Payment.Teamsable
{
	public class TipAdjustResponse
	{
		public TipAdjustResponse()
		{
			tipAdjustResponse = new TipAdjustResponseDetails();
		}

		public TipAdjustResponseDetails tipAdjustResponse { get; set; }
	}

	public class TipAdjustResponseDetails
	{
		public string error { get; set; }
		public string errorMsg { get; set; }
		public string tip { get; set; }
		public string totalAmount { get; set; }
		public string transactionID { get; set; }
		public string transactionTimeStamp { get; set; }
	}
}
