/*
 * Reply of the void call. The constructor pre-creates the details for nested initializers, and
 * voidedAmount arrives as a string that the caller parses and negates.
 */
namespace BrineRex.Payment.Teamsable
{
	public class VoidResponse
	{
		public VoidResponse()
		{
			voidResponse = new VoidResponseDetails();
		}

		public VoidResponseDetails voidResponse { get; set; }
	}

    public class VoidResponseDetails
    {
		public string error { get; set; }
		public string errorMsg { get; set; }
		public string transactionID { get; set; }
		public string transactionTimeStamp { get; set; }
		public string voidedAmount { get; set; }
	}
}
