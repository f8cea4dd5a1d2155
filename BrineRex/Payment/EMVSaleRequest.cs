/*
 * Collects the options for a card sale: entry mode, prompts, store details for the receipt, extra
 * print lines and the Transaction. Both constructors create PrintData and Transaction, but only
 * the three-argument one sets CloudEMVUser and CloudEMVPassword, which otherwise stay null.
 */
using System.Collections.Generic;

namespace BrineRex.Payment
{
    public class EMVSaleRequest
    {
        public EMVSaleRequest(bool manualEntry)
        {
            PrintData = new HashSet<PrintItem>();
            ManualEntry = manualEntry;
            Transaction = new Transaction();
        }

        public EMVSaleRequest(bool manualEntry, string cloudEMVUser, string cloudEMVPassword)
        {
            ManualEntry = manualEntry;
            CloudEMVUser = cloudEMVUser;
            CloudEMVPassword = cloudEMVPassword;
            PrintData = new HashSet<PrintItem>();
            Transaction = new Transaction();
        }

        public bool ManualEntry { get; set; }
        public bool TerminalPromForInput { get; set; }
        public bool RequestGratuity { get; set; }
        public string CloudEMVUser { get; set; }
        public string CloudEMVPassword { get; set; }
        public string Station { get; set; }

        private string printReceiptOnPinPad;
        /// <summary>
        /// The setter narrows any value to YES or NO by exact, case-sensitive match, so "YES" stays
        /// YES while "yes", "Y" or null become NO. The getter returns null until the setter has
        /// run.
        /// </summary>
        public string PrintReceiptOnPinPad { 
            get
            {
                return printReceiptOnPinPad;
            }
            set {
                if(value == "YES")
                {
                    printReceiptOnPinPad = "YES";
                }
                else
                {
                    printReceiptOnPinPad = "NO";
                }
            }
        }

        public string StoreStreetAddress { get; set; }
        public string StoreCityStateZip { get; set; }
        public string StorePhone { get; set; }
        public ICollection<PrintItem> PrintData { get; set; }
        public bool SignatureCapture { get; set; }
        public Transaction Transaction { get; set; }

        /// <summary>
        /// PrintItem keeps default reference equality, so the HashSet in PrintData keeps two items
        /// with equal Label and Data as separate entries.
        /// </summary>
        public class PrintItem
        {
            public string Label { get; set; }
            public string Data { get; set; }
        }
    }
}
