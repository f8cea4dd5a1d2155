// Stand-in for the PAX POSLink2 SDK: the connection and log settings PoslinkStandard.cs fills in, and the
// enumerations it names (namespaces POSLink2.CommSetting, POSLink2.Util, POSLink2.Const).
namespace POSLink2.CommSetting
{
    public class HttpSetting
    {
        public string Ip { get; set; }

        public int Port { get; set; }

        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; }
    }
}

namespace POSLink2.Util
{
    public class LogSetting
    {
        public string FilePath { get; set; }
    }
}

namespace POSLink2.Const
{
    public enum TransType
    {
        SALE,
        REFUND,
        VOID,
        MENU,
        ADJUST_BY_RECORD_NO
    }

    public enum EdcType
    {
        ALL
    }
}
