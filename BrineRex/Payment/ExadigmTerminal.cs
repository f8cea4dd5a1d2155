/*
 * Sends a sale to a payment terminal over HTTP and defines the data shapes used by terminal
 * transactions. ProcessPayment builds a RequestMessage from a sale order and serializes it to
 * JSON. It then sends that JSON, URL-escaped, as the query string of a GET request to the address
 * held in App.TerminalIpAddress. The other classes only hold data. TranResponse and Transaction
 * create their nested Amount (and Account) objects up front, so callers can set sub-fields without
 * null checks, and the void request and response wrappers nest those objects in turn.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BrineRex.Payment
{
    public class ExadigmTerminalN5
    {
        /// <summary>
        /// Read once when the instance is constructed, so a later change to App.TerminalIpAddress
        /// only affects new instances; the Uri constructor throws if the stored text is null or not
        /// an absolute URI.
        /// </summary>
        readonly Uri baseAddress = new Uri(App.TerminalIpAddress);

        /// <summary>
        /// The returned task carries no result: it completes when the terminal answers the GET
        /// request and faults if the request fails.
        /// </summary>
        public Task ProcessPayment(DtoModels.SaleOrderDto saleOrder)
        {
            // The work runs on a thread-pool thread through Task.Run, and any exception thrown
            // inside the lambda surfaces on the returned task.
            return Task.Run(async () =>
            {
                // The action block turns on the signature and receipt prompts and turns off amount
                // entry, payment selection, camera, manual entry and quick chip, with an empty
                // password. The charged amount is subtotal plus sales tax, with tips sent
                // separately: a 20.00 subtotal and 1.60 tax send amount 21.60, and tip_amount is
                // whatever Tips holds.
                var requestBody = new RequestMessage
                {
                    action = new RequestAction
                    {
                        user_id = App.TerminalUser.UserName,
                        password = string.Empty,
                        PaymentProcessor = PaymentProcessor.TSYS,
                        amount = false,
                        payment_selector = false,
                        signature = true,
                        receipt = true,
                        camera = false,
                        manual = false,
                        quick_chip = false
                    },
                    payment = new RequestPayment
                    {
                        TransactionType = TransactionType.Sale,
                        ticket_Id = saleOrder.OrderNumber,
                        employee_id = saleOrder.CreatedBy,
                        amount = saleOrder.SubtotalBeforeTax + saleOrder.SaleTax,
                        tip_amount = saleOrder.Tips
                    }
                };

                // Null properties are dropped, so unset strings such as transaction_id and
                // auth_code are left out, while unset decimals such as cash_back still go out as
                // 0. Because the request classes are data contracts, only members marked
                // DataMember are written.
                var jsonMessage = JsonConvert.SerializeObject(requestBody, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                // A new HttpClient is created and disposed on every call.
                using (HttpClient httpClient = new HttpClient())
                {
                    string response = string.Empty;
                    // The request URI starts with '?', so it is resolved against this base
                    // address, keeping its path and replacing only its query.
                    httpClient.BaseAddress = baseAddress;
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    // Only the Accept header is set; the GET has no body, since all data travels
                    // in the query string.
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    try
                    {
                        // The JSON is escaped before it goes into the query string. Any failure is
                        // passed on, so network errors reach the caller through the returned task.
                        response = await httpClient.GetStringAsync("?input=" + Uri.EscapeDataString(jsonMessage));
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            });
        }
    }
    /// <summary>
    /// Holds the fields of a transaction result; the constructor creates an empty Amount so the
    /// nested object is not null on a fresh instance.
    /// </summary>
    public class TranResponse
    {
        public TranResponse()
        {
            this.Amount = new Amount();
        }

        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string ExadigmTerminalId { get; set; }
        public string CardHolder { get; set; }
        public string AcctNo { get; set; }
        public string ExpDate { get; set; }
        public string CardType { get; set; }
        public string TranCode { get; set; }
        public string AuthCode { get; set; }
        public string CaptureStatus { get; set; }
        public string RefNo { get; set; }
        public string InvoiceNo { get; set; }
        public string OperatorID { get; set; }
        public Amount Amount { get; set; }
        public string AcqRefData { get; set; }
        public string RecordNo { get; set; }
        public string ProcessData { get; set; }
        public string EntryMethod { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string ApplicationLabel { get; set; }
        public string AID { get; set; }
        public string TVR { get; set; }
        public string IAD { get; set; }
        public string TSI { get; set; }
        public string ARC { get; set; }
        public string CVM { get; set; }
        public string CVVResult { get; set; }
        public string AVSResult { get; set; }
        /// <summary>
        /// Raw signature bytes, left null unless set.
        /// </summary>
        public byte[] Signature { get; set; }
    }


    /// <summary>
    /// Wraps a single PaymentTerminalType value.
    /// </summary>
    public class TerminalType
    {
        public PaymentTerminalType Name { get; set; }
    }

    /// <summary>
    /// Request-side transaction fields; the constructor creates both nested Account and Amount
    /// objects up front.
    /// </summary>
    public class Transaction
    {
        public Transaction()
        {
            this.Account = new Account();
            this.Amount = new Amount();
        }

        public string HostOrIP { get; set; }
        public string IpPort { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string OperatorID { get; set; }
        public string UserTrace { get; set; }
        public string TranCode { get; set; }
        public string TranType { get; set; }
        public string CollectData { get; set; }
        public string SecureDevice { get; set; }
        public string ComPort { get; set; }
        public string PinPadIpAddress { get; set; }
        public string PinPadIpPort { get; set; }
        public Account Account { get; set; }
        public string InvoiceNo { get; set; }
        public string RefNo { get; set; }
        public Amount Amount { get; set; }
        public string LaneID { get; set; }
        public string Duplicate { get; set; }
        public string SequenceNo { get; set; }
        public string AuthCode { get; set; }
        public string PartialAuth { get; set; }
        public string RecordNo { get; set; }
        public string Frequency { get; set; }
        public string AcqRefData { get; set; }
        public string ProcessData { get; set; }
        public string ApplicationLabel { get; set; }

    }

    /// <summary>
    /// The constructor creates the nested Transaction, so callers can fill its fields directly
    /// through the Transaction property.
    /// </summary>
    public class VoidSaleByRecordNoRequest
    {
        public VoidSaleByRecordNoRequest()
        {
            this.Transaction = new Transaction();
        }

        public Transaction Transaction { get; set; }
    }

    /// <summary>
    /// Both nested parts start as new empty objects, so a freshly built response has non-null
    /// CmdResponse and TranResponse until they are replaced.
    /// </summary>
    public class VoidSaleByRecordNoResponse
    {
        public VoidSaleByRecordNoResponse()
        {
            this.CmdResponse = new CmdResponse();
            this.TranResponse = new TranResponse();
        }

        public CmdResponse CmdResponse { get; set; }
        public TranResponse TranResponse { get; set; }
    }
}
