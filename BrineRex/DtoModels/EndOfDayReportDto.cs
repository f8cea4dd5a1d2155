using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// The end-of-day report of the store server ("EndOfDayReports"). DeviceUserReport may be
    /// null, so callers check it before listing the servers.
    /// </summary>
    public class EndOfDayReportDto
    {
        public SaleReportDto SaleReport { get; set; }
        public ICollection<PaymentReportDto> PaymentReport { get; set; }
        public ProviderReportWrapper ProviderReport { get; set; }
        public ICollection<DeviceUserReportDto> DeviceUserReport { get; set; }
    }

    /// <summary>
    /// Sales, tips and cash of one terminal user in the end-of-day report.
    /// </summary>
    public class DeviceUserReportDto
    {
        public string DeviceUserName { get; set; }
        public decimal SalesAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal CashAmount { get; set; }
    }
}
