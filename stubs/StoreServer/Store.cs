// Stand-in for the store's REST server: its state (in memory, from seed.json or --data), the records it keeps and the
// JSON rules of the app's client (002 Helpers/PrinozoApi.cs: Newtonsoft, PascalCase names as the DTOs declare them,
// nulls left out, dates without a zone). Records keep every field the app sent (JsonExtensionData) and hand it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    /// <summary>Fields of the app's DTO that this server does not read travel here and go back unchanged.</summary>
    public class Ext
    {
        [JsonExtensionData] public Dictionary<string, JsonElement> More { get; set; }
        public JsonElement? Field(string name) => More != null && More.TryGetValue(name, out var v) ? v : null;
    }

    public class Setting { public string Name { get; set; } public string Value { get; set; } }

    /// <summary>SaleOrderItemDto.</summary>
    public class Item : Ext
    {
        public long Id { get; set; }
        public string OrderNumber { get; set; }
        public DateTime CreatedOn { get; set; }
        public long ProductId { get; set; }
        public long ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string Location { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal SaleTaxRate { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal StandardCost { get; set; }
        public decimal Discount { get; set; }
        public decimal SaleTax { get; set; }
        public decimal Tip { get; set; }
        public decimal SubtotalBeforeTax { get; set; }
        public decimal GrandTotal { get; set; }
        public bool IsGiftCard { get; set; }
        public string Notes { get; set; }

        /// <summary>The app's SaleOrderItemDto.ComputeValues.</summary>
        public void Compute()
        {
            SubtotalBeforeTax = Quantity * UnitPrice;
            SaleTax = Math.Round(UnitPrice * Quantity * (SaleTaxRate / 100), 2, MidpointRounding.AwayFromZero);
            GrandTotal = SubtotalBeforeTax + SaleTax + Tip;
        }
    }

    /// <summary>PaymentDto (Time stays the app's text; At is when it counts in reports).</summary>
    public class Payment : Ext
    {
        public long PaymentId { get; set; }
        public long OrderId { get; set; }
        public string Time { get; set; }
        public string PaymentMethod { get; set; }
        public string TerminalId { get; set; }
        public string TerminalIPAddress { get; set; }
        public string OperatorId { get; set; }
        public string InvoiceNo { get; set; }
        public string Ref { get; set; }
        public string RecordNo { get; set; }
        public string AuthCode { get; set; }
        public string AcctNo { get; set; }
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        public decimal Cashback { get; set; }
        public decimal Surcharge { get; set; }
        public decimal Tender { get; set; }
        public decimal Change { get; set; }
        public decimal Sales => Amount - Gratuity - Cashback - Surcharge;
        [JsonIgnore] public DateTime At { get; set; }
        [JsonIgnore] public string CancelledBy { get; set; }
    }

    /// <summary>SaleOrderDto; the totals are the app's own formulas, PaidAmount and Cashback come from the payments.</summary>
    public class Order : Ext
    {
        public long Id { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public string OrderNumber { get; set; }
        public string Status { get; set; }
        public bool Paid { get; set; }
        public bool HasCardPayment { get; set; }
        public string TerminalId { get; set; }
        public bool IsMobile { get; set; }
        public string TableName { get; set; }
        public long TableId { get; set; }
        public long CustomerId { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
        public string CreatedBy { get; set; }
        public decimal PaidAmount { get; set; }
        public string PreAuth { get; set; }
        public decimal Cashback { get; set; }
        public List<Item> SaleOrderItems { get; set; } = new List<Item>();
        public List<Payment> Payments { get; set; } = new List<Payment>();
        public decimal SubtotalBeforeTax => SaleOrderItems.Sum(x => x.SubtotalBeforeTax);
        public decimal SaleTax => SaleOrderItems.Sum(x => x.SaleTax);
        public decimal Discount => SaleOrderItems.Sum(x => x.Discount);
        public decimal Tips => SaleOrderItems.Sum(x => x.Tip);
        public decimal GratuityPaid => Payments.Sum(x => x.Gratuity);
        public decimal Surcharge => Payments.Sum(x => x.Surcharge);
        public decimal GrandTotal => SubtotalBeforeTax + SaleTax + Math.Max(Tips, GratuityPaid) + Cashback + Surcharge;
        public decimal BalanceDue => GrandTotal - PaidAmount;
        [JsonIgnore] public bool Cancelled => Status != null && Status.StartsWith("Cancelled");
        [JsonIgnore] public List<Payment> Voided { get; set; } = new List<Payment>();
        [JsonIgnore] public bool Settled { get; set; }
        [JsonIgnore] public bool WebPrinted { get; set; }
    }

    /// <summary>CustomerDto; the sale figures are worked out from the orders when the record is read.</summary>
    public class Customer : Ext
    {
        public long Id { get; set; }
        public DateTime JoinedDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => FirstName + " " + LastName;
        public string Phone { get; set; }
        public string EmailAddress { get; set; }
        public bool ReceiveCoupon { get; set; }
        public decimal RewardPointRate { get; set; }
        public decimal RewardPoints { get; set; }
        public int SalesCount { get; set; }
        public decimal TotalSales { get; set; }
        public DateTime? LastPurchase { get; set; }
        public DateTime? LastVisit { get; set; }
        public List<Item> LastSaleOrderItems { get; set; } = new List<Item>();
    }

    /// <summary>ProviderDto (technician / server); the sign-in and job figures are filled in when listed.</summary>
    public class Provider : Ext
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public string PassCode { get; set; }
        public decimal CommissionRate { get; set; }
        public decimal TaxableCashPaymentRate { get; set; }
        public bool SignedIn { get; set; }
        public DateTime LastSignedInTime { get; set; }
        public int JobCount { get; set; }
        public decimal SaleAmount { get; set; }
        public double WorkHours { get; set; }
    }

    public class Table { public long Id { get; set; } public string Name { get; set; } public bool IsOccupied { get; set; } public bool Active { get; set; } }

    /// <summary>ProviderWorkRecordDto (clock-in/out); the pass code is checked, never kept.</summary>
    public class WorkRecord
    {
        public long Id { get; set; }
        public long ProviderId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsSupervisor { get; set; }
        public bool Active { get; set; }
        public string PassCode { get; set; }
        public TimeSpan WorkingTime { get; set; }
    }

    /// <summary>SignInDto (customer check-in).</summary>
    public class SignIn
    {
        public long Id { get; set; }
        public string Phone { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => FirstName + " " + LastName;
        public string EmailAddress { get; set; }
        public bool IsAppointment { get; set; }
        public string Request { get; set; }
        public DateTime SignInTime { get; set; }
        public string Status { get; set; }
        public long ProviderId { get; set; }
        public string ProviderName { get; set; }
        public decimal CurrentRewardPoints { get; set; }
    }

    /// <summary>GiftCardDto and, for the centralized service, PrinozoGiftCard.GiftCard: the balance is the sum of the transactions.</summary>
    public class GiftCard
    {
        public string CardNumber { get; set; }
        public DateTime? ActivationTime { get; set; }
        public DateTime? LastUseTime { get; set; }
        public List<GiftCardTran> Transactions { get; set; } = new List<GiftCardTran>();
        public decimal CurrentBalance => Transactions.Sum(x => x.Amount);
        public decimal Balance => CurrentBalance;
        public int TransCount => Transactions.Count;
    }

    /// <summary>GiftCardTranDto / PrinozoGiftCard.GiftCardTran.</summary>
    public class GiftCardTran
    {
        public string CardNumber { get; set; }
        public DateTime Time { get; set; }
        public string GiftCardTransType { get; set; }
        public string GiftCardRefType { get; set; }
        public long RefId { get; set; }
        public string Ref { get; set; }
        public long CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal Amount { get; set; }
        public string Note { get; set; }
    }

    /// <summary>SmsMessageDto, kept (not sent) with when and for which order.</summary>
    public class SmsMessage { public string ToPhone { get; set; } public string MessageBody { get; set; } public DateTime Time { get; set; } public string OrderNumber { get; set; } }

    /// <summary>EmailDto, kept (not sent).</summary>
    public class Email { public string OrderNumber { get; set; } public string EmailAddress { get; set; } public string Subject { get; set; } public string Body { get; set; } }

    /// <summary>Payment.UserLogDto plus the device header.</summary>
    public class LogEntry { public DateTime Time { get; set; } public string CashRegisterName { get; set; } public string Notes { get; set; } public string Device { get; set; } }

    /// <summary>The shape of seed.json.</summary>
    public class Seed
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CentralGiftCardUserName { get; set; }
        public string CentralGiftCardPassword { get; set; }
        public long FirstOrderNumber { get; set; } = 1001;
        public int SmsCredit { get; set; }
        public List<Setting> Settings { get; set; } = new List<Setting>();
        public JsonArray DeviceUsers { get; set; } = new JsonArray();
        public JsonArray Categories { get; set; } = new JsonArray();
        public List<Provider> Providers { get; set; } = new List<Provider>();
        public List<Table> Tables { get; set; } = new List<Table>();
        public List<Customer> Customers { get; set; } = new List<Customer>();
        public List<GiftCardTran> GiftCardTransactions { get; set; } = new List<GiftCardTran>();
    }

    public sealed partial class Store
    {
        /// <summary>Every handler works under this lock, replies included, so a reply is a consistent view.</summary>
        public readonly object Gate = new object();
        public readonly Seed Seed;
        public readonly List<Order> Orders = new List<Order>();
        public readonly List<WorkRecord> WorkRecords = new List<WorkRecord>();
        public readonly List<SignIn> SignIns = new List<SignIn>();
        public readonly Dictionary<string, GiftCard> GiftCards = new Dictionary<string, GiftCard>();
        public readonly Dictionary<string, GiftCard> CentralGiftCards = new Dictionary<string, GiftCard>();
        public readonly List<SmsMessage> SmsSent = new List<SmsMessage>();
        public readonly List<Email> Emails = new List<Email>();
        public readonly List<LogEntry> Logs = new List<LogEntry>();
        public int SmsCredit;
        readonly TextWriter log;
        readonly string dataPath;
        readonly Dictionary<string, long> lastIds = new Dictionary<string, long>();
        long nextOrderNumber;

        /// <summary>Starts from the data file when one is given and exists (see Save), else from the seed.</summary>
        public Store(string seedPath, TextWriter log, string dataPath = null)
        {
            this.log = log;
            this.dataPath = dataPath;
            if (dataPath != null && File.Exists(dataPath))
            {
                Seed = Load();
                return;
            }
            Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Reply.Options);
            nextOrderNumber = Seed.FirstOrderNumber;
            SmsCredit = Seed.SmsCredit;
            lastIds["customer"] = Seed.Customers.Select(x => x.Id).DefaultIfEmpty().Max();
            foreach (var t in Seed.GiftCardTransactions)
                ApplyGiftCard(GiftCards, t);
            PrepareCatalog();
        }

        /// <summary>What the store keeps in its data file: all of its state, the fields replies leave out included.</summary>
        sealed class Kept
        {
            public Seed Seed { get; set; }
            public List<Order> Orders { get; set; }
            public List<WorkRecord> WorkRecords { get; set; }
            public List<SignIn> SignIns { get; set; }
            public Dictionary<string, GiftCard> GiftCards { get; set; }
            public Dictionary<string, GiftCard> CentralGiftCards { get; set; }
            public List<SmsMessage> SmsSent { get; set; }
            public List<Email> Emails { get; set; }
            public List<LogEntry> Logs { get; set; }
            public int SmsCredit { get; set; }
            public Dictionary<string, long> LastIds { get; set; }
            public long NextOrderNumber { get; set; }

            public static readonly JsonSerializerOptions Options = new JsonSerializerOptions(Reply.Options)
            {
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepIgnored } },
            };

            // The [JsonIgnore] properties that are set (Payment.At, Order.Settled ...) go into the file too.
            static void KeepIgnored(JsonTypeInfo info)
            {
                if (info.Kind != JsonTypeInfoKind.Object)
                    return;
                for (int i = 0; i < info.Properties.Count; i++)
                    if (info.Properties[i].AttributeProvider is PropertyInfo p && p.CanWrite && p.IsDefined(typeof(JsonIgnoreAttribute), true))
                    {
                        var kept = info.CreateJsonPropertyInfo(p.PropertyType, p.Name);
                        kept.Get = p.GetValue;
                        kept.Set = p.SetValue;
                        info.Properties[i] = kept;
                    }
            }
        }

        /// <summary>Writes the store's state to the data file, if it has one (after each change the app asks for).</summary>
        public void Save()
        {
            if (dataPath == null)
                return;
            lock (Gate)
                File.WriteAllText(dataPath, JsonSerializer.Serialize(new Kept
                {
                    Seed = Seed, Orders = Orders, WorkRecords = WorkRecords, SignIns = SignIns, GiftCards = GiftCards,
                    CentralGiftCards = CentralGiftCards, SmsSent = SmsSent, Emails = Emails, Logs = Logs,
                    SmsCredit = SmsCredit, LastIds = lastIds, NextOrderNumber = nextOrderNumber,
                }, Kept.Options));
        }

        Seed Load()
        {
            var kept = JsonSerializer.Deserialize<Kept>(File.ReadAllText(dataPath), Kept.Options);
            Orders.AddRange(kept.Orders);
            WorkRecords.AddRange(kept.WorkRecords);
            SignIns.AddRange(kept.SignIns);
            SmsSent.AddRange(kept.SmsSent);
            Emails.AddRange(kept.Emails);
            Logs.AddRange(kept.Logs);
            foreach (var (dictionary, saved) in new[] { (GiftCards, kept.GiftCards), (CentralGiftCards, kept.CentralGiftCards) })
                foreach (var card in saved)
                    dictionary[card.Key] = card.Value;
            foreach (var id in kept.LastIds)
                lastIds[id.Key] = id.Value;
            SmsCredit = kept.SmsCredit;
            nextOrderNumber = kept.NextOrderNumber;
            return kept.Seed;
        }

        public List<Setting> Settings => Seed.Settings;
        public List<Provider> Providers => Seed.Providers;
        public List<Customer> Customers => Seed.Customers;

        public long NextId(string kind)
        {
            lastIds.TryGetValue(kind, out var id);
            return lastIds[kind] = id + 1;
        }

        public long NextOrderNumber() => nextOrderNumber++;

        public void Say(string line)
        {
            if (log != null)
                lock (log) log.WriteLine(line.Replace("\r", "").Replace("\n", " / "));
        }

        /// <summary>Basic auth: the store's user (any case, as the first-run setup lower-cases it) and password, or the centralized
        /// gift-card account for its routes.</summary>
        public bool Authorized(string header, bool central)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            var cut = pair.IndexOf(':');
            if (cut < 0)
                return false;
            var user = central ? Seed.CentralGiftCardUserName : Seed.UserName;
            var password = central ? Seed.CentralGiftCardPassword : Seed.Password;
            return Reply.Is(pair.Substring(0, cut), user) && pair.Substring(cut + 1) == password;
        }

        /// <summary>Period of a report: from the first date's day up to the end of the second date's day.</summary>
        public static (DateTime From, DateTime To) Period(string start, string end)
        {
            var from = (Reply.Date(start) ?? DateTime.Today).Date;
            return (from, (Reply.Date(end) ?? from).Date.AddDays(1));
        }
    }

    /// <summary>Replies as the app's client reads them, and the parsing of what it sends.</summary>
    public static class Reply
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new PlainDateTime() },
        };

        public static IResult Json(object value, int status = 200) =>
            Results.Content(JsonSerializer.Serialize(value, Options), "application/json", Encoding.UTF8, status);

        /// <summary>Text replies are JSON string literals: the client reads them with a JSON reader (GET, DELETE) or
        /// looks for words in them (POST, PUT).</summary>
        public static IResult Text(string text, int status = 200) => Json(text, status);

        public static async Task<T> Body<T>(HttpRequest request) =>
            await JsonSerializer.DeserializeAsync<T>(request.Body, Options);

        public static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        public static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());

        /// <summary>Dates in queries are the device's DateTime.ToString() (e.g. "12/13/2024 12:00:00 AM") or
        /// "MM/dd/yyyy"; the device and this server share a machine, so its culture is tried first.</summary>
        public static DateTime? Date(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            foreach (var culture in new[] { CultureInfo.CurrentCulture, CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("en-US") })
                if (DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out var d))
                    return d;
            return null;
        }

        /// <summary>Dates as the app's Newtonsoft settings write them: no zone. UTC values sent by the app become local.</summary>
        sealed class PlainDateTime : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                var d = DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return DateTime.SpecifyKind(d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d, DateTimeKind.Unspecified);
            }

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
                writer.WriteStringValue(value.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture));
        }
    }
}
