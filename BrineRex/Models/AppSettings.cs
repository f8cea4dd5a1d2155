/*
 * Holds the terminal's configuration as one SQLite-mapped record: business and function
 * identifiers, the chosen provider and table, ordering, tech and reporting switches, opening cash,
 * camera and printer options, and gift-card system credentials.
 */
using SQLite;

namespace BrineRex.Models
{
    public class AppSettings
    {
        /// <summary>
        /// The AutoIncrement attribute has SQLite generate ID when a row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string BusinessType { get; set; }

        public string AppFunction { get; set; }
        public bool UserWebOrder { get; set; }
        public string ProviderName { get; set; }
        /// <summary>
        /// ProviderName and ProviderId are separate fields, so nothing here keeps them consistent
        /// and callers must set both.
        /// </summary>
        public long ProviderId { get; set; }

        public string TableName { get; set; }
        public long TableId { get; set; }

        public bool TechRequired { get; set; }
        public bool RealtimeTechInfo { get; set; }
        public bool ModifierRequired { get; set; }
        public bool StayInCategoryWhenDone { get; set; }

        public bool NonCommission { get; set; }
        public bool DisplayTechSaleAmount { get; set; }
        public bool TableRequired { get; set; }
        public bool UseTableMapping { get; set; }
        public bool CustomerRequired { get; set; }

        public bool ShowAllProducts { get; set; }
        public bool CashiersSeeAll { get; set; }

        public bool ReportFunctionOff { get; set; }
        public bool ReportVeryDetailed { get; set; }

        public bool UseEloPaypoint { get; set; }

        /// <summary>
        /// Decimal keeps the beginning cash amount exact, with no binary rounding of currency
        /// values.
        /// </summary>
        public decimal BeginningCash { get; set; }

        public bool UsePOSX { get; set; }

        public bool UseFrontCamera { get; set; }

        public bool UseLabelPrinter { get; set; }
        public bool UseNetworkPrinter { get; set; }
        public bool UserInternalPrinter { get; set; }
        /// <summary>
        /// Printer addresses are plain strings, and no format is checked here.
        /// </summary>
        public string ReceiptPrinterIpAddress { get; set; }
        public string KitchenPrinterIpAddress { get; set; }
        public string LabelPrinterIpAddress { get; set; }

        public bool UseKitchenBeeper { get; set; }

        public bool CentralizedGiftCardSystem { get; set; }
        public string CentralizedGiftCardSystemUserName { get; set; }
        public string CentralizedGiftCardSystemPassword { get; set; }
    }
}
