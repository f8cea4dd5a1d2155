// Stand-in for the bridge app on a PAX A/E-series device that takes 003's PoslinkService intent
// "com.prinozo.paxrequest" (extras "RequestType": COMM, MANAGE, PAYMENT, BATCH, REPORT or
// OPENDRAWER, and "Data": the request as 002's Payment/Poslink.cs serializes its DtoModels/Poslink
// requests) and gives back the reply JSON that Poslink.cs deserializes, in the result extra "Data"
// (the name the bridge used is not in the first commit; MainActivity must read this one). Like the
// HTTP PAX terminal stand-in it approves what it is asked for the amount asked, numbers its
// transactions (RefNum) and keeps the open batch, so that tip adjust, post-auth, void, return, the
// report and the batch close act on what was sold. Printouts go to DeviceLog ("pax-printer"), the
// drawer to "pax-drawer", one line a request to "poslink". Amounts are cents, as Poslink.cs sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Android.StandIn.Devices
{
	public static class PoslinkBridge
	{
		public const string Action = "com.prinozo.paxrequest";
		public const string RequestTypeExtra = "RequestType";
		public const string DataExtra = "Data";
		/// <summary>
		/// The result extra holding the reply JSON.
		/// </summary>
		public const string ResultExtra = "Data";

		const string Ok = "000000", Error = "100001";

		// The card the bridge "reads": last four of a Visa test number, chip entry (4), card present.
		const string AccountNo = "1111", CardType = "VISA", CardHolder = "TEST/CARDHOLDER", ExpDate = "1230", Aid = "A0000000031010";

		public static string SerialNo { get; } = "STANDIN-A920";

		/// <summary>
		/// The button the customer "presses" on a DISPLAYMESSAGE dialog: "1" is the first.
		/// </summary>
		public static string DialogButton { get; set; } = "1";

		sealed class Trans
		{
			public int No, BatchNo;
			public string Tender;   // CREDIT, DEBIT
			public string Type;     // SALE, RETURN, AUTH, POSTAUTH, VOID
			public int Amount, Tip, Cashback;
			public string EcrRef, Time;
			public bool Voided, Captured;
			public int Approved => Amount + Tip + Cashback;
			public string AuthCode => "A" + No.ToString ("D5");
		}

		static readonly object gate = new object ();
		static readonly List<Trans> batch = new List<Trans> ();
		static int lastNo, batchNo = 1;

		internal static Intent Answer (Intent intent)
		{
			var requestType = intent.GetStringExtra (RequestTypeExtra) ?? "";
			var request = JObject.Parse (intent.GetStringExtra (DataExtra) ?? "{}");
			JObject reply;
			string what;
			lock (gate)
				reply = Handle (requestType, request, out what);
			DeviceLog.Write ("poslink", requestType + " " + what, (string) reply ["ResultCode"] + " " + (string) reply ["ResultTxt"]);
			return new Intent ().PutExtra (ResultExtra, reply.ToString (Formatting.None));
		}

		static JObject Handle (string requestType, JObject request, out string what)
		{
			var transType = (int?) request ["TransType"] ?? 0;
			what = "";
			switch (requestType) {
			case "COMM":
				what = $"{request ["CommType"]} {request ["CommIP"]}:{request ["CommPort"]}";
				return Reply (Ok, "OK");
			case "MANAGE":
				return Manage (transType, request, out what);
			case "PAYMENT":
				return Payment (transType, request, out what);
			case "BATCH":
				what = "close";
				return BatchClose ();
			case "REPORT":
				what = request ["RefNum"] == null ? "report" : "report #" + request ["RefNum"];
				return Report ((string) request ["RefNum"]);
			case "OPENDRAWER":
				DeviceLog.Write ("pax-drawer", "open");
				return Reply (Ok, "OK");
			default:
				return Reply (Error, "UNSUPPORTED REQUEST");
			}
		}

		// MANAGE: 1 init, 8 print, 9 display message, 11 upload signature (EnumTransType).
		static JObject Manage (int transType, JObject request, out string what)
		{
			switch (transType) {
			case 1:
				what = "init";
				var init = Reply (Ok, "OK");
				init ["SN"] = SerialNo;
				init ["ModelName"] = "A920";
				return init;
			case 8:
				what = "print";
				foreach (var line in ((string) request ["PrintData"] ?? "").Split ('\n'))
					DeviceLog.Write ("pax-printer", "print", line);
				return Reply (Ok, "OK");
			case 9:
				what = $"dialog \"{request ["Title"]}\" [{string.Join (", ", new [] { "Button1", "Button2", "Button3", "Button4" }.Select (b => (string) request [b]).Where (b => b != null))}]";
				var dialog = Reply (Ok, "OK");
				dialog ["ButtonNum"] = DialogButton;
				return dialog;
			case 11:
				what = "signature " + request ["HRefNum"];
				return Reply (Ok, "OK");
			default:
				what = "manage " + transType;
				return Reply (Ok, "OK");
			}
		}

		// PAYMENT: 0 sale, 1 return, 2 auth, 3 force (post-auth), 4 void, 5 tip adjust; TenderType
		// 0 credit, 1 debit (EnumTransType, EnumTenderType).
		static JObject Payment (int transType, JObject request, out string what)
		{
			var tender = (int?) request ["TenderType"] == 1 ? "DEBIT" : "CREDIT";
			var ecrRef = (string) request ["ECRRefNum"];
			var origRef = (string) request ["OrigRefNum"];
			Trans t;
			switch (transType) {
			case 0:
				t = New (tender, "SALE", ecrRef);
				t.Amount = Cents (request, "Amount");
				t.Tip = Cents (request, "TipAmt");
				t.Cashback = Cents (request, "CashBackAmt");
				break;
			case 1:
				t = New (tender, "RETURN", ecrRef);
				t.Amount = Cents (request, "Amount");
				break;
			case 2:
				t = New (tender, "AUTH", ecrRef);
				t.Amount = Cents (request, "Amount");
				break;
			case 3: {
				var auth = Find (origRef, null, "AUTH");
				if (auth == null || auth.Captured) {
					what = "post-auth " + origRef;
					return Reply (Error, "PRE-AUTH NOT FOUND");
				}
				auth.Captured = true;
				t = New (tender, "POSTAUTH", ecrRef);
				t.Amount = Cents (request, "Amount");
				t.Tip = Cents (request, "TipAmt");
				break;
			}
			case 4: {
				var orig = Find (origRef, ecrRef, "SALE", "POSTAUTH", "RETURN");
				if (orig == null) {
					what = "void " + ecrRef;
					return Reply (Error, "TRANS NOT FOUND");
				}
				orig.Voided = true;
				t = New (orig.Tender, "VOID", orig.EcrRef);
				t.Amount = orig.Amount;
				t.Tip = orig.Tip;
				t.Cashback = orig.Cashback;
				break;
			}
			case 5: {
				t = Find (origRef, null, "SALE", "POSTAUTH");
				if (t == null) {
					what = "adjust " + origRef;
					return Reply (Error, "TRANS NOT FOUND");
				}
				t.Tip = Cents (request, "Amount");
				break;
			}
			default:
				what = "payment " + transType;
				return Reply (Error, "UNSUPPORTED TRANS TYPE");
			}
			what = $"{t.Type.ToLowerInvariant ()} #{t.No} {t.Tender.ToLowerInvariant ()} {t.Approved / 100m:0.00}";
			var reply = Reply (Ok, "OK");
			reply ["Message"] = "APPROVED";
			reply ["AuthCode"] = t.AuthCode;
			reply ["ApprovedAmount"] = t.Approved.ToString ();
			reply ["RequestedAmount"] = t.Amount.ToString ();
			reply ["BogusAccountNum"] = AccountNo;
			reply ["CardType"] = CardType;
			reply ["RefNum"] = t.No.ToString ();
			reply ["HostCode"] = "00";
			reply ["HostResponse"] = "APPROVED";
			reply ["Timestamp"] = t.Time;
			reply ["ExtData"] = ExtData (t);
			return reply;
		}

		static Trans New (string tender, string type, string ecrRef)
		{
			var t = new Trans { No = ++lastNo, BatchNo = batchNo, Tender = tender, Type = type, EcrRef = ecrRef, Time = DateTime.Now.ToString ("yyyyMMddHHmmss") };
			batch.Add (t);
			return t;
		}

		/// <summary>
		/// The open-batch transaction, not voided, of one of the types: by its number (RefNum) when
		/// given, else the last one with the ECR reference.
		/// </summary>
		static Trans Find (string refNum, string ecrRef, params string[] types)
		{
			var candidates = batch.Where (x => !x.Voided && types.Contains (x.Type));
			int no;
			if (int.TryParse (refNum, out no))
				return candidates.FirstOrDefault (x => x.No == no);
			return ecrRef == null ? null : candidates.LastOrDefault (x => x.EcrRef == ecrRef);
		}

		// Read by Poslink.cs's ParseExtData (XmlClasses.ExtData); EDCTYPE tells a debit sale.
		static string ExtData (Trans t)
		{
			return $"<PLEntryMode>4</PLEntryMode><PLCardPresent>0</PLCardPresent><PLNameOnCard>{CardHolder}</PLNameOnCard>"
				+ $"<AmountDue>0</AmountDue><TipAmount>{t.Tip}</TipAmount><CashBackAmount>{t.Cashback}</CashBackAmount>"
				+ $"<ExpDate>{ExpDate}</ExpDate><ECRRefNum>{SecurityElement.Escape (t.EcrRef ?? "")}</ECRRefNum><SN>{SerialNo}</SN>"
				+ $"<AID>{Aid}</AID><EDCTYPE>{t.Tender}</EDCTYPE>";
		}

		// Counts and net amounts of the open batch per tender: sales and post-auths less returns.
		static int Count (string tender) => batch.Count (x => x.Tender == tender && !x.Voided && (x.Type == "SALE" || x.Type == "POSTAUTH" || x.Type == "RETURN"));
		static int Net (string tender) => Sum (tender, "SALE") + Sum (tender, "POSTAUTH") - Sum (tender, "RETURN");
		static int Count (string tender, string type) => batch.Count (x => x.Tender == tender && x.Type == type && !x.Voided);
		static int Sum (string tender, string type) => batch.Where (x => x.Tender == tender && x.Type == type && !x.Voided).Sum (x => x.Approved);

		static JObject BatchClose ()
		{
			var reply = Reply (Ok, "OK");
			reply ["Message"] = "OK";
			reply ["HostCode"] = "00";
			reply ["HostResponse"] = "BATCH CLOSED";
			reply ["MID"] = "STANDIN-MID";
			reply ["TID"] = "STANDIN-TID";
			reply ["BatchNum"] = batchNo.ToString ();
			reply ["CreditCount"] = Count ("CREDIT").ToString ();
			reply ["CreditAmount"] = Net ("CREDIT").ToString ();
			reply ["DebitCount"] = Count ("DEBIT").ToString ();
			reply ["DebitAmount"] = Net ("DEBIT").ToString ();
			reply ["Timestamp"] = DateTime.Now.ToString ("yyyyMMddHHmmss");
			reply ["ExtData"] = $"<SN>{SerialNo}</SN>";
			batch.Clear ();
			batchNo++;
			return reply;
		}

		/// <summary>
		/// One reply for both kinds of REPORT that Poslink.cs sends: the batch totals (BatchSummary)
		/// and one transaction, the one numbered refNum or else the last (DisplayTransaction, which
		/// takes TotalRecord as the number of the last one).
		/// </summary>
		static JObject Report (string refNum)
		{
			int no;
			var t = int.TryParse (refNum, out no) ? batch.FirstOrDefault (x => x.No == no) : batch.LastOrDefault ();
			if (t == null && refNum != null)
				return Reply (Error, "TRANS NOT FOUND");
			var reply = Reply (Ok, "OK");
			reply ["BatchNum"] = batchNo.ToString ();
			reply ["CreditCount"] = Count ("CREDIT").ToString ();
			reply ["CreditAmount"] = Net ("CREDIT").ToString ();
			reply ["DebitCount"] = Count ("DEBIT").ToString ();
			reply ["DebitAmount"] = Net ("DEBIT").ToString ();
			reply ["TransTotal"] = string.Concat (
				Total ("CreditSale", "CREDIT", "SALE"), Total ("CreditReturn", "CREDIT", "RETURN"),
				Total ("CreditAuth", "CREDIT", "AUTH"), Total ("CreditPostAuth", "CREDIT", "POSTAUTH"),
				Total ("DebitSale", "DEBIT", "SALE"), Total ("DebitReturn", "DEBIT", "RETURN"));
			reply ["TotalRecord"] = (batch.LastOrDefault ()?.No ?? 0).ToString ();
			if (t != null) {
				reply ["RecordNumber"] = t.No.ToString ();
				reply ["RefNum"] = t.No.ToString ();
				reply ["ECRRefNum"] = t.EcrRef;
				reply ["PaymentType"] = t.Type;
				reply ["EDCType"] = t.Tender;
				reply ["Message"] = t.Voided ? "VOIDED" : "APPROVED";
				reply ["HostCode"] = "00";
				reply ["HostResponse"] = "APPROVED";
				reply ["AuthCode"] = t.AuthCode;
				reply ["ApprovedAmount"] = t.Approved.ToString ();
				reply ["PurchaseAmount"] = t.Amount.ToString ();
				reply ["TipAmount"] = t.Tip.ToString ();
				reply ["CashBackAmount"] = t.Cashback.ToString ();
				reply ["BogusAccountNum"] = AccountNo;
				reply ["CardType"] = CardType;
				reply ["CardHolder"] = CardHolder;
				reply ["EntryMethod"] = "CHIP";
				reply ["Timestamp"] = t.Time;
			}
			return reply;
		}

		static string Total (string name, string tender, string type) =>
			$"<{name}Count>{Count (tender, type)}</{name}Count><{name}Amount>{Sum (tender, type)}</{name}Amount>";

		static JObject Reply (string code, string text) => new JObject { ["ResultCode"] = code, ["ResultTxt"] = text };

		static int Cents (JObject request, string name)
		{
			int value;
			return int.TryParse ((string) request [name], out value) ? value : 0;
		}
	}
}
