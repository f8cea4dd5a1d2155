/*
 * Holds payment results as two plain property bags with no behaviour: one for a single
 * transaction's extra details and one for batch totals by transaction kind. Callers fill and read
 * the properties directly.
 */
using System.Xml.Serialization;

namespace BrineRex.Payment
{
	/// <summary>
	/// Until set, string properties are null and int properties are 0, so a zero amount cannot tell
	/// "not reported" apart from "none".
	/// </summary>
	public class ExtData
	{
		public string ErrorMessage { get; set; }
		public int PLCardPresent { get; set; }
		public int PLEntryMode { get; set; }
		public string PLNameOnCard { get; set; }
		/// <summary>
		/// Amounts are whole ints, so there is no fractional part.
		/// </summary>
		public int AmountDue { get; set; }
		public int TipAmount { get; set; }
		public int CashBackAmount { get; set; }
		public int MerchantFee { get; set; }
		public int TaxAmount { get; set; }
		public string ExpDate { get; set; }
		public string ECRRefNum { get; set; }
		public string CARDBIN { get; set; }
		public string SN { get; set; }
		public string AID { get; set; }
		public string TSI { get; set; }
		public string ACT { get; set; }
		public string APPLAB { get; set; }
		public string ARC { get; set; }
		public string CID { get; set; }
		public string CVM { get; set; }		
	}

	/// <summary>
	/// Each credit or debit kind has a count and a matching amount property, paired by name.
	/// </summary>
	public class TransTotal
	{
		public string ErrorMessage { get; set; }
		public int CreditSaleCount { get; set; }
		public int CreditSaleAmount { get; set; }
		public int CreditForcedCount { get; set; }
		public int CreditForcedAmount { get; set; }
		public int CreditReturnCount { get; set; }
		public int CreditReturnAmount { get; set; }
		public int CreditAuthCount { get; set; }
		public int CreditAuthAmount { get; set; }
		public int CreditPostAuthCount { get; set; }
		public int CreditPostAuthAmount { get; set; }
		public int DebitSaleCount { get; set; }
		public int DebitSaleAmount { get; set; }
		public int DebitReturnCount { get; set; }
		public int DebitReturnAmount { get; set; }
	}
}
