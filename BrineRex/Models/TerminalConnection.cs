/*
 * Holds terminal and checkout options as one SQLite row: on/off flags for screens, signatures,
 * tips, cash back, SMS and printing, four decimal Tip values, a receipt copy count, and the
 * terminal's type, IP, port, auth key, serial and name. PrinozoDatabase reads and writes it
 * through its TerminalConnection methods, and nothing in this class checks any of the values.
 */
using SQLite;

namespace BrineRex.Models
{
    public class TerminalConnection
    {
        /// <summary>
        /// Stays 0 for a new settings object; SaveTerminalConnection then inserts it and later uses
        /// the nonzero ID it holds to update that same row.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public bool IntegratedTerminalMode { get; set; }
        public bool CustomerInterface { get; set; }
     
     
        public bool FrontScreenSignature { get; set; }
        public bool OnScreenSignature { get; set; }

     
        public bool AskTip { get; set; }
        public bool ShowTipRecommendation { get; set; }

        public decimal Tip1 { get; set; }
        public decimal Tip2 { get; set; }
        public decimal Tip3 { get; set; }
        public decimal Tip4 { get; set; }
        public bool AskCashBack { get; set; }
        public string TerminalType { get; set; }
        public string TerminalIP { get; set; }
        public int TerminalPort { get; set; }
        public string TerminalAuthKey { get; set; }
        public string TerminalSerialNo { get; set; }
        public bool InsertCardWarning { get; set; }
        public bool PriceOnKitchen { get; set; }
        public bool AutoPrintCashReceipt { get; set; }
        public bool StopCreditCardTermPrint { get; set; }
        public bool PrintPRINOZOMerchantReceipt { get; set; }
        public bool PrintTechReceipt { get; set; }
        public string TerminalName { get; set; }
        public int ReceiptCopies { get; set; }
        public bool DueAmountReadOnly { get; set; }
        public bool UseCloudSms { get; set; }
        public bool UsePhoneSms { get; set; }
    }
}
