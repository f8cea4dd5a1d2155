/*
 * Response model for the remote payment service. xmp is the root and wraps one response, matching
 * an XML reply whose root holds a response element. Besides plain fields, response carries three
 * comma-separated key=value strings: ExtData, TransReport and EMVData. Each has a Parse method
 * that strips all spaces, splits the text and copies recognised keys into typed properties.
 * Several properties have private setters and are filled only by ParseExtData, so they keep their
 * defaults until it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrineRex.Payment.SPin
{
    public class response
    {
        public string RefId { get; set; }
        public int RegisterId { get; set; }
        public string TransNum { get; set; }
        public int ResultCode { get; set; }
        public string RespMSG { get; set; }
        public string Message { get; set; }
        public string AuthCode { get; set; }
        public string PNRef { get; set; }
        public string PaymentType { get; set; }
        public bool Voided { get; set; }
        public string TransType { get; set; }
        public string SN { get; set; }
        public string ExtData { get; set; }
        public string EMVData { get; set; }
        public string Sign { get; set; }
        public int CVMResult { get; set; }
        /// <summary>
        /// These private-setter properties from Amount to BatchNum are not set by XmlSerializer,
        /// which only writes to public setters, so their values come only from ParseExtData.
        /// </summary>
        public Decimal Amount { get; private set; }
        public Decimal Tip { get; private set; }
        public Decimal CashBack { get; private set; }
        public Decimal Fee { get; private set; }
        public Decimal TotalAmt { get; private set; }
        public string InvNum { get; private set; }
        public string EntryType { get; set; }
        public string CardType { get; private set; }
        public string AcntLast4 { get; private set; }
        public string Name { get; private set; }
        public string BatchNum { get; private set; }
        public string AID { get; set; }
        public string TVR { get; set; }
        public string TSI { get; set; }
        public string TransReport { get; set; }
        public string App { get; set; }
        public int TrnsCnt { get; set; }
        /// <summary>
        /// Filled by ParseTransReportData; these have public setters, so values may also arrive
        /// directly from the XML.
        /// </summary>
        public Decimal SaleAmt { get; set; }
        public Decimal ReturnAmt { get; set; }
        public Decimal VoidAmt { get; set; }
        public Decimal AuthAmt { get; set; }
        public Decimal TicketAmt { get; set; }
        public Decimal ReversalAmt { get; set; }
        public Decimal CashAdvanceAmt { get; set; }
        public string UserChoice { get; set; }
        public string UserInput { get; set; }

        /// <summary>
        /// Example: ExtData "Amount=7.00, Tip=0.00, InvNum=132" loses its spaces, splits into three
        /// pairs, and sets Amount 7.00, Tip 0 and InvNum "132", and also TransNum "132" if TransNum
        /// was empty. Keys match exactly and case-sensitively, unknown keys are ignored, and a
        /// repeated key overwrites the earlier one.
        /// </summary>
        public void ParseExtData()
        {
            // A null ExtData yields an empty list, so nothing changes. Removing spaces also
            // affects values, so a Name of "A B" is stored as "AB".
            var fields = this.ExtData?.Replace(" ", "").Split(',').ToList() ?? new List<string>();
            foreach (var field in fields)
            {
                var data = field?.Split('=').ToArray() ?? null;
                // Only fields containing '=' are handled; a value that itself contains '=' keeps
                // only the text up to the next '='.
                if (data.Length > 1)
                {
                    Decimal tempAmt;
                    if (data[0].Equals("Amount"))
                    {
                        // A value that does not parse leaves tempAmt at 0, so the property is set
                        // to 0 rather than kept; parsing follows the current culture.
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.Amount = tempAmt;
                    }
                    if (data[0].Equals("Tip"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.Tip = tempAmt;
                    }
                    if (data[0].Equals("CashBack"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.CashBack = tempAmt;
                    }
                    if (data[0].Equals("Fee"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.Fee = tempAmt;
                    }
                    if (data[0].Equals("TotalAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.TotalAmt = tempAmt;
                    }
                    // InvNum also fills TransNum, but only when the reply left TransNum null or
                    // empty.
                    if (data[0].Equals("InvNum"))
                    {
                        this.InvNum = data[1];
                        if (string.IsNullOrEmpty(this.TransNum))
                        {
                            this.TransNum = data[1];
                        }
                    }
                    if (data[0].Equals("EntryType"))
                    {
                        this.EntryType = data[1];
                    }
                    if (data[0].Equals("CardType"))
                    {
                        this.CardType = data[1];
                    }
                    if (data[0].Equals("AcntLast4"))
                    {
                        this.AcntLast4 = data[1];
                    }
                    if (data[0].Equals("Name"))
                    {
                        this.Name = data[1];
                    }
                    if (data[0].Equals("BatchNum"))
                    {
                        this.BatchNum = data[1];
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same splitting rules to TransReport; it also writes TotalAmt, so after
        /// calling both methods TotalAmt holds the value from whichever ran last.
        /// </summary>
        public void ParseTransReportData()
        {
            var fields = this.TransReport?.Replace(" ", "").Split(',').ToList() ?? new List<string>();
            foreach (var field in fields)
            {
                var data = field?.Split('=').ToArray() ?? null;
                if (data.Length > 1)
                {
                    // Matched by prefix rather than exactly, so any key beginning with App sets
                    // App, and with several such keys the last one wins.
                    if (data[0].StartsWith("App"))
                    {
                        this.App = data[1];
                    }
                    int tempInt;
                    Decimal tempAmt;
                    if (data[0].Equals("TrnsCnt"))
                    {
                        // A non-numeric count becomes 0.
                        var status = int.TryParse(data[1], out tempInt);
                        this.TrnsCnt = tempInt;
                    }
                    if (data[0].Equals("SaleAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.SaleAmt = tempAmt;
                    }
                    if (data[0].Equals("ReturnAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.ReturnAmt = tempAmt;
                    }
                    if (data[0].Equals("VoidAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.VoidAmt = tempAmt;
                    }
                    if (data[0].Equals("AuthAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.AuthAmt = tempAmt;
                    }
                    if (data[0].Equals("TicketAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.TicketAmt = tempAmt;
                    }
                    if (data[0].Equals("ReversalAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.ReversalAmt = tempAmt;
                    }
                    if (data[0].Equals("CashAdvanceAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.CashAdvanceAmt = tempAmt;
                    }
                    if (data[0].Equals("TotalAmt"))
                    {
                        var status = Decimal.TryParse(data[1], out tempAmt);
                        this.TotalAmt = tempAmt;
                    }
                }
            }
        }
        /// <summary>
        /// Splits EMVData the same way; AID, TVR and TSI are matched by prefix, and a value already
        /// read from the XML is overwritten only when its key appears here.
        /// </summary>
        public void ParseEMVData()
        {
            var fields = this.EMVData?.Replace(" ", "").Split(',').ToList() ?? new List<string>();
            foreach (var field in fields)
            {
                var data = field?.Split('=').ToArray() ?? null;
                if (data.Length > 1)
                {
                    if (data[0].StartsWith("AID"))
                    {
                        this.AID = data[1];
                    }
                    if (data[0].StartsWith("TVR"))
                    {
                        this.TVR = data[1];
                    }
                    if (data[0].StartsWith("TSI"))
                    {
                        this.TSI = data[1];
                    }

                }
            }
        }
    }

    /// <summary>
    /// Root wrapper; the constructor supplies an empty response, so result.response is not null
    /// even when PostAsync falls back to a new instance.
    /// </summary>
    public class xmp
    {
        public xmp()
        {
            response = new response();
        }
        public response response { get; set; }
    }


}
