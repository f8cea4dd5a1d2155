/*
 * Drives a card terminal through an injected IPoslink service. Each operation fills a request DTO,
 * serializes it to JSON and sends it under a command name such as PAYMENT, MANAGE, REPORT or
 * BATCH. The deserialized reply is then mapped into the caller's response DTO, with cent strings
 * turned into decimal amounts. Most payment operations post the raw reply text to the backend Logs
 * endpoint before parsing it. Receipts and reports are built as marker-prefixed strings and sent
 * as MANAGE print requests. The terminal address, port and version sit in static fields, set by
 * the constructor or SetComm and read by the paxTerminal dialog and menu calls.
 */
using BrineRex.DtoModels;
using BrineRex.DtoModels.Poslink;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
namespace BrineRex.Payment
{
    /// <summary>
    /// Implements ICardPayment by turning each call into one or more terminal round trips. The code
    /// writes straight into nested objects such as response.TranResponse.Amount and
    /// response.CmdResponse without creating them, so it relies on the response DTO constructors to
    /// build them.
    /// </summary>
    public class Poslink : ICardPayment
    {
        /// <summary>
        /// These three fields are static, so every instance shares them. Each new Poslink
        /// overwrites all three from App settings, which replaces any values an earlier SetComm
        /// stored.
        /// </summary>
        private static string _ipAddress;
        private static int _portNumber;
        /// <summary>
        /// Version string passed to the paxTerminal dialog, entry-box and menu calls. The
        /// constructor and SetComm both fall back to "1.37" when no other value is given.
        /// </summary>
        private static string _version;
        /// <summary>
        /// Platform implementation taken from the Xamarin.Forms DependencyService. Every JSON
        /// request in this class goes through its SendRequest, tagged with a command name.
        /// </summary>
        private IPoslink poslinkService;
        private IDeviceInfo deviceInfo;
        /// <summary>
        /// Used only for the dialog, entry-box and menu calls. These take address, port and version
        /// directly as arguments instead of going through poslinkService.
        /// </summary>
        private PaxTerminal paxTerminal;
        /// <summary>
        /// Created with App.ServerURL as its base address and handed to PostLogAsync, which
        /// rewrites this client's default headers on every log post.
        /// </summary>
        private HttpClient httpClient;
        public Poslink()
        {
            httpClient = new HttpClient();
            // Relative paths such as "Logs" in PostLogAsync resolve against this base address.
            httpClient.BaseAddress = new Uri(App.ServerURL);
            _ipAddress = App.TerminalIpAddress;
            _portNumber = App.TerminalPort;
            _version = "1.37";
            paxTerminal = new PaxTerminal();
            poslinkService = Xamarin.Forms.DependencyService.Get<IPoslink>();
            deviceInfo = Xamarin.Forms.DependencyService.Get<IDeviceInfo>();
        }
        /// <summary>
        /// Posts one log entry whose Notes hold the given text, stamped with local time and the
        /// terminal user's name. Connection errors are retried, and any final failure is discarded,
        /// so logging never breaks the payment flow that called it. The client passed in has its
        /// default headers replaced as a side effect, which affects any later request made on that
        /// same client.
        /// </summary>
        public async Task PostLogAsync(HttpClient httpClient, string notes)
        {
            // Create the logging Dto
            UserLogDto req = new UserLogDto()
            {
                Time = DateTime.Now,
                CashRegisterName = App.TerminalUser.UserName,
                Notes = notes
            };

            // serialize using JSON.net so decimal, datetime, etc will be in expected format of OData backend
            var reqSerialize = JsonConvert.SerializeObject(
            req
            , Newtonsoft.Json.Formatting.Indented
            , new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc
            });

            // serialize with HttpContent wrapper
            var content = new StringContent(reqSerialize, Encoding.UTF8, "application/json");

            // Accept is cleared before being set again, so repeated calls on one shared client
            // don't pile up duplicate Accept values.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Authorization is replaced as a whole on each call, so a changed App.Token takes
            // effect on the next log post.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", App.Token);
            // The token header comes from App.Token together with the current UTC date as
            // MM/dd/yyyy. Its input therefore changes at UTC midnight, not at local midnight.
            var hashedString = StringHelpers.HMACSHA1(App.Token, $"{DateTime.UtcNow:MM/dd/yyyy}");
            // Remove before Add keeps exactly one token header. Add on its own would append a
            // second value to the existing header on the next call; the device header below
            // follows the same pattern.
            httpClient.DefaultRequestHeaders.Remove("token");
            httpClient.DefaultRequestHeaders.Add("token", hashedString);
            httpClient.DefaultRequestHeaders.Remove("device");
            httpClient.DefaultRequestHeaders.Add("device", App.DeviceId);

            try
            {
                // Makes one attempt plus up to three retries, each after a fixed two-second wait,
                // so a persistently failing post waits about six seconds in total. Only
                // HttpRequestException triggers a retry. A reply with a non-success status code
                // returns normally and is neither retried nor reported.
                await Policy
                        .Handle<HttpRequestException>()
                        .WaitAndRetryAsync(retryCount: 3, retryAttempt => TimeSpan.FromSeconds(2))
                        .ExecuteAsync(async () => await httpClient.PostAsync("Logs", content));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores new connection settings in the shared static fields, then sends a COMM request so
        /// the terminal service switches to the same address, port and link type. Because the
        /// fields are static, later dialog calls from any instance use these values until another
        /// instance is constructed.
        /// </summary>
        public async Task SetComm(string ipAddress, int portNumber, CommType commType, string authCodeOrVersion)
        {
            _ipAddress = ipAddress;
            _portNumber = portNumber;
            // A null or empty authCodeOrVersion restores the default version, so a caller cannot
            // store an empty version string.
            if (string.IsNullOrEmpty(authCodeOrVersion))
            {
                _version = "1.37";
            }
            else
            {
                _version = authCodeOrVersion;
            }

            // The enum name becomes the CommType text; for example, CommType.USB is sent as "USB".
            // The port is sent as text as well.
            CommRequest commRequest = new CommRequest()
            {
                CommType = commType.ToString(),
                CommIP = ipAddress,
                CommPort = portNumber.ToString()
            };
            // Only USB connections set EnableProxy. For other types the property keeps whatever
            // default CommRequest gives it.
            if (commType == CommType.USB)
            {
                commRequest.EnableProxy = true;
            }
            JsonHelpers<CommRequest> serializer = new JsonHelpers<CommRequest>();
            // The COMM reply is not read. An exception from SendRequest propagates to the caller
            // after the static fields have already changed.
            await poslinkService.SendRequest("COMM", serializer.JsonSerializer(commRequest));

        }

        /// <summary>
        /// Sends a MANAGE request with TransType 1 and returns the terminal's raw reply text. If
        /// sending throws, it returns an empty string instead, so callers must treat "" as a failed
        /// connection.
        /// </summary>
        public async Task<string> InitAsync(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            string initResultString = String.Empty;
            try
            {
                ManageRequest request = new ManageRequest()
                {
                    TransType = 1
                };
                JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
                initResultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(request));
            }
            catch
            {
                // The exception is swallowed after a short toast; its message is not passed on
                // anywhere.
                deviceInfo.ShortToast("Unable to connect terminal");
            }
            

            return initResultString;
        }
        
        /// <summary>
        /// Adjusts the tip on an earlier credit transaction identified by RecordNo and maps the
        /// terminal reply into an AdjustByRecordNoResponse. A result code other than "000000"
        /// returns early, with only CmdResponse filled and TranResponse left as constructed.
        /// </summary>
        public async Task<AdjustByRecordNoResponse> AdjustTip(AdjustByRecordNoRequest req, bool isASeries)
        {
            AdjustByRecordNoResponse response = new AdjustByRecordNoResponse();
            PaymentRequest request = new PaymentRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_ADJUST,
                TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT
            };
            // Only the gratuity is sent as Amount, in cents. The int cast truncates, so 3.50
            // becomes "350" and 3.499 becomes "349".
            request.Amount = ((int)(req.Transaction.Amount.Gratuity * 100)).ToString();
            request.ECRRefNum = req.Transaction.InvoiceNo;
            // OrigRefNum ties the adjustment to the original sale's record number. ECRRefNum
            // carries the caller's invoice number.
            request.OrigRefNum = req.Transaction.RecordNo;
            JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
            string resultString = await poslinkService.SendRequest("PAYMENT", serializer.JsonSerializer(request));
            // The raw reply is logged before parsing, so even a reply that later fails to
            // deserialize reaches the backend log.
            await this.PostLogAsync(httpClient, resultString);
            JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
            PaymentResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);
            // Any result code other than "000000" is reported as DECLINED, with the terminal's
            // ResultTxt as the text, and no transaction fields are filled.
            if (deSerializedRes.ResultCode != "000000")
            {
                response.CmdResponse = new CmdResponse()
                {
                    CmdStatus = "DECLINED",
                    TextResponse = deSerializedRes.ResultTxt,
                    UserTrace = req.Transaction.UserTrace
                };
                return response;
            }

            // Message is uppercased so the APPROVE test below ignores letter case. An empty or
            // null Message becomes "_", which gives the status "_ APPROVED" instead of a null
            // dereference.
            if (!String.IsNullOrEmpty(deSerializedRes.Message))
            {
                deSerializedRes.Message = deSerializedRes.Message?.ToUpper();
            }
            else
            {
                deSerializedRes.Message = "_";
            }
            // The suffix is added only when the text lacks APPROVE. "APPROVED" stays as it is,
            // while "APPROVAL" becomes "APPROVAL APPROVED", because APPROVAL does not contain the
            // substring APPROVE.
            response.CmdResponse = new CmdResponse()
            {
                CmdStatus = (deSerializedRes.Message.Contains("APPROVE") ? deSerializedRes.Message : deSerializedRes.Message + " APPROVED"),
                TextResponse = deSerializedRes.ResultTxt,
                UserTrace = req.Transaction.UserTrace
            };
            // ExtData starts as an empty object, so later reads get the type's defaults when the
            // reply had no ExtData. ParseExtData also returns an object rather than throwing when
            // the fragment is malformed.
            ExtData extData = new ExtData();
            if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
            {
                extData = ParseExtData(deSerializedRes.ExtData);
            }

            response.TranResponse.AuthCode = deSerializedRes.AuthCode;
            // ApprovedAmount is a cent string: "1234" becomes 12.34 after dividing by 100 and
            // rounding away from zero. decimal.Parse throws on an empty or non-numeric value,
            // which ends the method with that exception.
            response.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(deSerializedRes.ApprovedAmount) / 100, 2, MidpointRounding.AwayFromZero);
            response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
            response.TranResponse.CaptureStatus = deSerializedRes.Message;
            response.TranResponse.CardType = deSerializedRes.CardType;
            // Date and time come from the device clock when the reply is mapped, not from the
            // terminal reply. The hh format gives a 12-hour clock with an AM or PM suffix.
            response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
            response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
            // InvoiceNo and RecordNo both start from RefNum. The ExtData block below then
            // overwrites InvoiceNo with ECRRefNum.
            response.TranResponse.InvoiceNo = deSerializedRes.RefNum;
            response.TranResponse.MerchantID = req.Transaction.MerchantID;
            response.TranResponse.TerminalID = req.Transaction.TerminalID;
            response.TranResponse.OperatorID = req.Transaction.OperatorID;
            response.TranResponse.RecordNo = deSerializedRes.RefNum;
            response.TranResponse.ExpDate = extData.ExpDate;

            // ExtData amounts are also in cents and are rounded away from zero to two places; for
            // example, a TipAmount of 250 gives 2.50.
            if (extData != null)
            {
                response.TranResponse.Amount.CashBack = Math.Round(((decimal)extData.CashBackAmount / 100), 2, MidpointRounding.AwayFromZero);
                response.TranResponse.Amount.Gratuity = Math.Round(((decimal)extData.TipAmount / 100), 2, MidpointRounding.AwayFromZero);
                response.TranResponse.CardHolder = extData.PLNameOnCard;
                response.TranResponse.InvoiceNo = extData.ECRRefNum;
                // Maps the numeric entry mode to the label printed on receipts. Values not listed
                // leave EntryMethod unchanged.
                switch (extData.PLEntryMode)
                {
                    case (int)EnumEntryMode.EMV_CONTACT_READER:
                        response.TranResponse.EntryMethod = "Manual";
                        break;
                    case (int)EnumEntryMode.MAGSWIPE_READER:
                        response.TranResponse.EntryMethod = "Swipe";
                        break;
                    case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                        response.TranResponse.EntryMethod = "Contactless";
                        break;
                    case (int)EnumEntryMode.MANUAL_KEY:
                        response.TranResponse.EntryMethod = "Scanner";
                        break;
                    case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                        response.TranResponse.EntryMethod = "Chip";
                        break;
                    case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                        response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                        break;
                }
            }
            return response;
        }

        /// <summary>
        /// Closes the batch for all EDC types, maps the totals into BatchCloseResponse and, on
        /// success, prints a settlement slip on the terminal. Returns null when the reply
        /// deserializes to null, and returns a response carrying the raw result code when the close
        /// is not successful.
        /// </summary>
        public async Task<BatchCloseResponse> BatchClose(BatchCloseRequest req, bool isGSeries)
        {
            BatchCloseResponse response = new BatchCloseResponse();
                BatchRequest request = new BatchRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_CLOSE,
                    EDCType = (int)EnumEDCType.EDC_TYPE_ALL

                };
                JsonHelpers<BatchRequest> Jserializer = new JsonHelpers<BatchRequest>();
                string resq = Jserializer.JsonSerializer(request);
                
                // The BATCH reply is logged raw before any parsing, the same as the payment paths.
                string resultString = await poslinkService.SendRequest("BATCH", resq);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<BatchResponse> deSerialzer = new JsonHelpers<BatchResponse>();
                BatchResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);

                // A null deserialization result returns null to the caller instead of a response
                // with an error status, so callers must check for null.
                if (deSerializedRes == null)
                {
                    return null;
                }

                if (deSerializedRes.ResultCode == "000000")
                {
                    ExtData extData = new ExtData();
                    if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                    {
                        extData = ParseExtData(deSerializedRes.ExtData);
                    }

                    // OperatorID is filled from the ExtData SN value. The settlement slip prints
                    // it under the SN # label.
                    response.BatchClose.MerchantID = deSerializedRes.MID;
                    response.BatchClose.OperatorID = extData.SN;
                    // Counts and amounts use int.Parse and decimal.Parse, so an empty or
                    // non-numeric field throws out of the method. Amounts are cents divided by 100
                    // without rounding, so "15075" becomes 150.75.
                    response.BatchClose.CreditPurchaseCount = int.Parse(deSerializedRes.CreditCount);
                    response.BatchClose.CreditPurchaseAmount = decimal.Parse(deSerializedRes.CreditAmount) / 100;
                    response.BatchClose.DebitPurchaseCount = int.Parse(deSerializedRes.DebitCount);
                    response.BatchClose.DebitPurchaseAmount = decimal.Parse(deSerializedRes.DebitAmount) / 100;
                    response.BatchClose.BatchNo = deSerializedRes.BatchNum;
                    // Item count and net total both add the credit and debit figures: 3 credit
                    // plus 2 debit items gives 5, and 150.75 plus 20.00 gives 170.75.
                    response.BatchClose.BatchItemCount = int.Parse(deSerializedRes.CreditCount) + int.Parse(deSerializedRes.DebitCount);
                    response.BatchClose.NetBatchTotal = decimal.Parse(deSerializedRes.CreditAmount) / 100 + decimal.Parse(deSerializedRes.DebitAmount) / 100;
                    // The status always ends in " APPROVED" here, even when Message is empty,
                    // because this path skips the APPROVE check used by the payment methods.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = deSerializedRes.Message + " APPROVED",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = req.Admin.UserTrace
                    };
                    // The slip text is built from the response filled above, so this step must
                    // come after all the BatchClose fields are set.
                    var printData = CreateCloseBatchReceipt(response);
                    // PrintCopy is set to "1". The print reply is not checked, so a printing
                    // failure leaves the returned status unchanged.
                    var printMerchantCopyReq = new ManageRequest()
                    {
                        TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                        PrintData = printData,
                        PrintCopy = "1"
                    };
                    JsonHelpers<ManageRequest> printMerchantReceiptSerializer = new JsonHelpers<ManageRequest>();
                    string res = printMerchantReceiptSerializer.JsonSerializer(printMerchantCopyReq);
                    await poslinkService.SendRequest("MANAGE", res);
                }
                else
                {
                    // On failure the raw result code becomes CmdStatus. This writes into the
                    // CmdResponse the response was constructed with, and no slip is printed.
                    response.CmdResponse.CmdStatus = deSerializedRes.ResultCode;
                    response.CmdResponse.TextResponse = deSerializedRes.ResultTxt;
                }

                return response;
        }

        /// <summary>
        /// Requests a credit report across all card types and maps the terminal's transaction
        /// totals into BatchSummaryResponse. Returns null when the reply deserializes to null.
        /// </summary>
        public async Task<BatchSummaryResponse> BatchSummary(BatchSummaryRequest req, bool isGSeries)
        {
            BatchSummaryResponse response = new BatchSummaryResponse();
                ReportRequest request = new ReportRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_REPORT,
                    EDCType = (int)EDCType.CREDIT,
                    CardType = (int)EnumCardType.ALL
                };
                JsonHelpers<ReportRequest> Jserializer = new JsonHelpers<ReportRequest>();
                string resq = Jserializer.JsonSerializer(request);
                string resultString = await poslinkService.SendRequest("REPORT", resq);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<ReportResponse> deSerialzer = new JsonHelpers<ReportResponse>();
                ReportResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);

                if (deSerializedRes == null)
                {
                    return null;
                }

                // TransTotal is parsed before the result code is checked. A missing or malformed
                // block leaves every count and amount at the type's defaults.
                TransTotal transTotal = new TransTotal();
                if (!String.IsNullOrEmpty(deSerializedRes.TransTotal))
                {
                    transTotal = ParseTransTotal(deSerializedRes.TransTotal);
                }

                if (deSerializedRes.ResultCode == "000000") // A request is sent successfully
                {
                    // Per-type sale and return figures come from the parsed TransTotal, in cents,
                    // and are divided by 100 without rounding.
                    response.BatchSummary.CreditPurchaseCount = transTotal.CreditSaleCount;
                    response.BatchSummary.CreditPurchaseAmount = (decimal)transTotal.CreditSaleAmount / 100;
                    response.BatchSummary.CreditReturnCount = transTotal.CreditReturnCount;
                    response.BatchSummary.CreditReturnAmount = (decimal)transTotal.CreditReturnAmount / 100;
                    response.BatchSummary.DebitPurchaseCount = transTotal.DebitSaleCount;
                    response.BatchSummary.DebitPurchaseAmount = (decimal)transTotal.DebitSaleAmount / 100;
                    response.BatchSummary.DebitReturnCount = transTotal.DebitReturnCount;
                    response.BatchSummary.DebitReturnAmount = (decimal)transTotal.DebitReturnAmount / 100;
                    response.BatchSummary.BatchNo = deSerializedRes.BatchNum;
                    int creditCount = 0;
                    int debitCount = 0;

                    // The item count and net total come from the top-level reply fields instead of
                    // TransTotal. TryParse leaves 0 for any field that is empty or non-numeric, so
                    // a missing debit count simply adds nothing.
                    int.TryParse(deSerializedRes.CreditCount, out creditCount);
                    int.TryParse(deSerializedRes.DebitCount, out debitCount);
                    response.BatchSummary.BatchItemCount = creditCount + debitCount;
                    decimal creditBatchAmount = new decimal();
                    decimal debitBatchAmount = new decimal();
                    decimal.TryParse(deSerializedRes.CreditAmount, out creditBatchAmount);
                    decimal.TryParse(deSerializedRes.DebitAmount, out debitBatchAmount);
                    // Each side is divided separately before adding: CreditAmount "10000" and
                    // DebitAmount "2550" give 100.00 + 25.50 = 125.50.
                    response.BatchSummary.NetBatchTotal = (creditBatchAmount / 100) + (debitBatchAmount / 100);
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = deSerializedRes.ResultCode,
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = req.Admin.UserTrace
                    };
                    // This replaces the status set just above from the result code, so callers see
                    // the word "Success" rather than "000000".
                    response.CmdResponse.CmdStatus = "Success";
                }
                else
                {
                    // On failure the raw result code and text are returned, and BatchSummary keeps
                    // whatever the response constructor gave it.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = deSerializedRes.ResultCode,
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = req.Admin.UserTrace
                    };
                }

                return response;
        }

        /// <summary>
        /// Queries transaction details with REPORT requests. With a RefNum it runs one query.
        /// Without one, the first query learns TotalRecord, which is copied into req.RefNum before
        /// a second query whose reply is returned.
        /// </summary>
        public async Task<DisplayTransResponse> DisplayTransaction(DisplayTransRequest req)
        {
            DisplayTransResponse response = new DisplayTransResponse();
            if (String.IsNullOrEmpty(req.RefNum)) // If search by RefNum is not request, get the total record first, and get the transaction details
            {
                JsonHelpers<DisplayTransRequest> serializer = new JsonHelpers<DisplayTransRequest>();
                string responseString = await poslinkService.SendRequest("REPORT", serializer.JsonSerializer(req));
                response.JsonResultString = responseString;
                JsonHelpers<DisplayTransResponse> deSerialzer = new JsonHelpers<DisplayTransResponse>();
                // Deserializing replaces the response object, so the JsonResultString assigned
                // just above survives only if the deserialized reply carries that field itself.
                response = deSerialzer.JsonDeserializer(responseString);
                // TotalRecord from the first reply becomes the RefNum for the second query. The
                // request object passed in therefore leaves this method changed.
                req.RefNum = response.TotalRecord;

                string resultString = await poslinkService.SendRequest("REPORT", serializer.JsonSerializer(req));
                response = deSerialzer.JsonDeserializer(resultString);
            }
            else // It means the RefNum is the result of a previous SALE, so just get the details of it.
            {
                JsonHelpers<DisplayTransRequest> serializer = new JsonHelpers<DisplayTransRequest>();
                string responseString = await poslinkService.SendRequest("REPORT", serializer.JsonSerializer(req));
                response.JsonResultString = responseString;
                JsonHelpers<DisplayTransResponse> deSerialzer = new JsonHelpers<DisplayTransResponse>();
                response = deSerialzer.JsonDeserializer(responseString);

            }
            return response;
        }

        /// <summary>
        /// Shows a titled message with OK and Cancel buttons on the terminal and reports which one
        /// was pressed. Only ButtonNum "1" counts as OK; any other value, including an empty one,
        /// is reported as Cancel.
        /// </summary>
        public async Task<CustomUIResponse> DisplayDialogBox(string title, List<string> req, bool isGSeries)
        {
            CustomUIResponse response = new CustomUIResponse();
                ManageRequest request = new ManageRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_DISPLAYMESSAGE,
                    Title = title,
                    Button1 = "OK",
                    Button2 = "Cancel"
                };
                JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
                string resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(request));
                JsonHelpers<ManageResponse> deSerialzer = new JsonHelpers<ManageResponse>();
                ManageResponse deserializedRes = deSerialzer.JsonDeserializer(resultString);
                if (deserializedRes.ButtonNum == "1")
                {
                    response.packetData.button = "OK";

                }
                else
                {
                    response.packetData.button = "Cancel";
                }
                return response;
        }

        /// <summary>
        /// Shows message in a terminal dialog and, if the dialog returns "1", opens an entry box
        /// titled with title. The number typed there is returned as a decimal string in
        /// packetData.text.output. The output stays "0" when the dialog returns anything else or no
        /// entry reply comes back.
        /// </summary>
        public async Task<CustomUIResponse> DisplayUserInput(string title, string message, bool isGSeries)
        {
            CustomUIResponse result = new CustomUIResponse();
            CustomUIResponse response = new CustomUIResponse();
            response.packetData.text.output = "0";
            // These paxTerminal calls read the static address, port and version, so they reach
            // whichever terminal the latest constructor or SetComm configured.
            var dialogRes = await paxTerminal.DoDialogBox(_version, message, 600, _ipAddress, _portNumber);
            // The entry box is shown only when the dialog reply exists and its EntryBoxValue is
            // "1"; a null reply skips it.
            if (dialogRes != null && dialogRes.EntryBoxValue == "1")
            {
                var entRes = await paxTerminal.DoEntryBox(_version, title, 4, 1, 6, 0, 600, _ipAddress, _portNumber);
                if (entRes != null)
                {
                    // The entered digits are read as cents, so "1234" becomes "12.34".
                    // decimal.Parse throws on an empty or non-numeric entry value.
                    response.packetData.text.output = String.Format("{0}", (decimal.Parse(entRes.EntryBoxValue) / 100).ToString());
                }
            }
            return response;
        }

        /// <summary>
        /// Sends a force transaction carrying purchase and tip in cents that refers to the earlier
        /// transaction by RecordNo, then maps the reply. The status and ExtData rules are the same
        /// as in AdjustTip.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPostAuth(EMVSaleRequest req, bool isGSeries)
        {
            EMVSaleResponse response = new EMVSaleResponse();
                PaymentRequest request = new PaymentRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_FORCE,
                    TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT
                };
                // Purchase and gratuity are sent separately, each truncated to whole cents, so
                // 20.00 and 3.00 become "2000" and "300".
                request.Amount = ((int)(req.Transaction.Amount.Purchase * 100)).ToString();
                request.TipAmt = ((int)(req.Transaction.Amount.Gratuity * 100)).ToString();
                request.ECRRefNum = req.Transaction.InvoiceNo;
                request.OrigRefNum = req.Transaction.RecordNo;
                JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
                string req2 = serializer.JsonSerializer(request);
                string resultString = await poslinkService.SendRequest("PAYMENT", req2);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
                PaymentResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);
                // A reply that deserializes to null returns null. A code other than "000000"
                // returns DECLINED with no transaction fields.
                if (deSerializedRes == null)
                {
                    return null;
                }
                if (deSerializedRes.ResultCode != "000000")
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DECLINED",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = req.Transaction.UserTrace
                    };
                    return response;
                }

                if (!String.IsNullOrEmpty(deSerializedRes.Message))
                {
                    deSerializedRes.Message = deSerializedRes.Message?.ToUpper();
                }
                else
                {
                    deSerializedRes.Message = "_";
                }
                response.CmdResponse = new CmdResponse()
                {
                    CmdStatus = (deSerializedRes.Message.Contains("APPROVE") ? deSerializedRes.Message : deSerializedRes.Message + " APPROVED"),
                    TextResponse = deSerializedRes.ResultTxt,
                    UserTrace = req.Transaction.UserTrace
                };
                ExtData extData = new ExtData();
                if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                {
                    extData = ParseExtData(deSerializedRes.ExtData);
                }
                response.TranResponse.AuthCode = deSerializedRes.AuthCode;
                response.TranResponse.Amount.Gratuity = (decimal)(extData.TipAmount /100);
                response.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(deSerializedRes.ApprovedAmount) / 100, 2, MidpointRounding.AwayFromZero);
                response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                response.TranResponse.CaptureStatus = deSerializedRes.Message;
                response.TranResponse.CardType = deSerializedRes.CardType;
                response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                response.TranResponse.MerchantID = req.Transaction.MerchantID;
                response.TranResponse.TerminalID = req.Transaction.TerminalID;
                response.TranResponse.OperatorID = req.Transaction.OperatorID;
                response.TranResponse.RecordNo = deSerializedRes.RefNum;
                response.TranResponse.ExpDate = extData.ExpDate;

                if (extData != null)
                {
                    response.TranResponse.Amount.CashBack = Math.Round(((decimal)extData.CashBackAmount / 100), 2, MidpointRounding.AwayFromZero);
                    // This rounded tip replaces the value assigned to Gratuity before the block.
                    response.TranResponse.Amount.Gratuity = Math.Round(((decimal)extData.TipAmount / 100), 2, MidpointRounding.AwayFromZero);
                    response.TranResponse.CardHolder = extData.PLNameOnCard;
                    response.TranResponse.InvoiceNo = extData.ECRRefNum;
                    switch (extData.PLEntryMode)
                    {
                        case (int)EnumEntryMode.EMV_CONTACT_READER:
                            response.TranResponse.EntryMethod = "Manual";
                            break;
                        case (int)EnumEntryMode.MAGSWIPE_READER:
                            response.TranResponse.EntryMethod = "Swipe";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                            response.TranResponse.EntryMethod = "Contactless";
                            break;
                        case (int)EnumEntryMode.MANUAL_KEY:
                            response.TranResponse.EntryMethod = "Scanner";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                            response.TranResponse.EntryMethod = "Chip";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                            response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                            break;
                    }
                }
                return response;
        }

        /// <summary>
        /// Sends an AUTH credit transaction for the purchase amount only, keyed by invoice number
        /// with no original reference, and maps the reply with the same rules as the other credit
        /// operations.
        /// </summary>
        public async Task<EMVSaleResponse> EMVPreAuth(EMVSaleRequest req, bool isGSeries)
        {
            EMVSaleResponse response = new EMVSaleResponse();
                PaymentRequest request = new PaymentRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_AUTH,
                    TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT
                };
                // Only the purchase is sent, truncated to cents. The request's gratuity and cash
                // back are not part of this request.
                request.Amount = ((int)(req.Transaction.Amount.Purchase * 100)).ToString();
                request.ECRRefNum = req.Transaction.InvoiceNo;
                JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
                string resq = serializer.JsonSerializer(request);
                string resultString = await poslinkService.SendRequest("PAYMENT", resq);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
                PaymentResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);
                if (deSerializedRes == null)
                {
                    return null;
                }
                if (deSerializedRes.ResultCode != "000000")
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DECLINED",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = req.Transaction.UserTrace
                    };
                    return response;
                }

                if (!String.IsNullOrEmpty(deSerializedRes.Message))
                {
                    deSerializedRes.Message = deSerializedRes.Message?.ToUpper();
                }
                else
                {
                    deSerializedRes.Message = "_";
                }
                response.CmdResponse = new CmdResponse()
                {
                    CmdStatus = (deSerializedRes.Message.Contains("APPROVE") ? deSerializedRes.Message : deSerializedRes.Message + " APPROVED"),
                    TextResponse = deSerializedRes.ResultTxt,
                    UserTrace = req.Transaction.UserTrace
                };
                ExtData extData = new ExtData();
                if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                {
                    extData = ParseExtData(deSerializedRes.ExtData);
                }

                response.TranResponse.AuthCode = deSerializedRes.AuthCode;
                response.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(deSerializedRes.ApprovedAmount) / 100, 2, MidpointRounding.AwayFromZero);
                response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                response.TranResponse.CaptureStatus = deSerializedRes.Message;
                response.TranResponse.CardType = deSerializedRes.CardType;
                response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                response.TranResponse.MerchantID = req.Transaction.MerchantID;
                response.TranResponse.TerminalID = req.Transaction.TerminalID;
                response.TranResponse.OperatorID = req.Transaction.OperatorID;
                response.TranResponse.RecordNo = deSerializedRes.RefNum;
                response.TranResponse.ExpDate = extData.ExpDate;

                if (extData != null)
                {
                    response.TranResponse.Amount.CashBack = Math.Round(((decimal)extData.CashBackAmount / 100), 2, MidpointRounding.AwayFromZero);
                    response.TranResponse.Amount.Gratuity = Math.Round(((decimal)extData.TipAmount / 100), 2, MidpointRounding.AwayFromZero);
                    response.TranResponse.CardHolder = extData.PLNameOnCard;
                    response.TranResponse.InvoiceNo = extData.ECRRefNum;
                    switch (extData.PLEntryMode)
                    {
                        case (int)EnumEntryMode.EMV_CONTACT_READER:
                            response.TranResponse.EntryMethod = "Manual";
                            break;
                        case (int)EnumEntryMode.MAGSWIPE_READER:
                            response.TranResponse.EntryMethod = "Swipe";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                            response.TranResponse.EntryMethod = "Contactless";
                            break;
                        case (int)EnumEntryMode.MANUAL_KEY:
                            response.TranResponse.EntryMethod = "Scanner";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                            response.TranResponse.EntryMethod = "Chip";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                            response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                            break;
                    }
                }
                return response;
        }

        /// <summary>
        /// Runs a sale. It may first ask for a tip, then sends the payment, logs the raw reply and
        /// maps it. Each stage has its own try, so a failure after approval still reports the sale
        /// as approved. Send or parse failures give UNKNOWN, code "100011" gives DUPLICATE
        /// TRANSACTION, other non-success codes give DECLINED, and success gives the approval text.
        /// </summary>
        public async Task<EMVSaleResponse> EMVSale(EMVSaleRequest request)
        {
            // The tip prompt runs only when gratuity is requested, the terminal type is
            // Pax_E_Series and tip recommendations are switched on.
            if (request.RequestGratuity && App.TerminalType == PaymentTerminalType.Pax_E_Series & App.ShowTipRecommendation)
            {
                decimal amountDue = request.Transaction.Amount.Purchase;
                // Suggested tips apply each configured rate to the purchase and use Math.Round's
                // default banker's rounding. With a rate of 0.18 on 12.25, the product 2.205
                // rounds to 2.20.
                decimal tip1 = Math.Round(amountDue * App.Tip1, 2);
                decimal tip2 = Math.Round(amountDue * App.Tip2, 2);
                decimal tip3 = Math.Round(amountDue * App.Tip3, 2);

                // The chosen tip replaces any gratuity the caller had set on the request, and it
                // becomes 0 when no tip button is chosen.
                request.Transaction.Amount.Gratuity = await ShowGratuityDialog(amountDue, tip1, tip2, tip3);
            }
            EMVSaleResponse response = new EMVSaleResponse();
            // Only TransType is set here. TenderType is chosen below from the cash back amount.
            PaymentRequest request2 = new PaymentRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_SALE
            };
            // Amounts are sent as truncated cents, so a purchase of 25.999 becomes "2599".
            request2.Amount = ((int)(request.Transaction.Amount.Purchase * 100)).ToString();
                request2.TipAmt = ((int)(request.Transaction.Amount.Gratuity * 100)).ToString();
                request2.ECRRefNum = request.Transaction.InvoiceNo;
                // Zero or negative cash back means a credit tender. Positive cash back switches to
                // debit and sends the cash back in cents, so 20.00 becomes "2000".
                if (request.Transaction.Amount.CashBack <= 0)
                {
                    request2.TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT;
                }
                else
                {
                    request2.TenderType = (int)EnumTenderType.TENDER_TYPE_DEBIT;
                    request2.CashBackAmt = ((int)(request.Transaction.Amount.CashBack * 100)).ToString();
                }
                JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
                string req = serializer.JsonSerializer(request2);
                JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
                string resultString;
                PaymentResponse deSerializedRes = null;

                #region Sending command
                // A send failure returns at once with UNKNOWN and the exception message, and
                // nothing is logged in that case.
                try
                {
                    resultString = await poslinkService.SendRequest("PAYMENT", req);
                }
                catch (Exception ex)
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "UNKNOWN"
                        ,TextResponse = ex.Message
                        ,UserTrace = request.Transaction.UserTrace
                    };
                    return response;
                }
                #endregion

            #region Posting log
                // PostLogAsync already swallows its own HTTP errors. This extra guard also covers
                // anything thrown before its try, such as building the log entry from
                // App.TerminalUser.
                try
                {
                    await this.PostLogAsync(httpClient, resultString);
                }
                catch
                {

                }
            #endregion

            #region Deserialize JSON string in to object
                // On a parse failure, the raw reply text becomes TextResponse with status UNKNOWN.
                // deSerializedRes stays null, so none of the branches below overwrite that status.
                try
                {
                    deSerializedRes = deSerialzer.JsonDeserializer(resultString);
                }
                catch
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "UNKNOWN",
                        TextResponse = resultString,
                        UserTrace = request.Transaction.UserTrace
                    };
                }
            #endregion

                
                // Only "000000" counts as approved. All the mapping inside is wrapped, so an
                // exception while filling fields falls back to a minimal approved response instead
                // of losing the approval.
                if (deSerializedRes !=null && deSerializedRes.ResultCode == "000000")
                {
                    // when approved
                    #region Populate JSON string into reponse object
                    try
                    {
                        if (!String.IsNullOrEmpty(deSerializedRes.Message))
                        {
                            deSerializedRes.Message = deSerializedRes.Message?.ToUpper();
                        }
                        else
                        {
                            deSerializedRes.Message = "_";
                        }
                        response.CmdResponse = new CmdResponse()
                        {
                            CmdStatus = (deSerializedRes.Message.Contains("APPROVE") ? deSerializedRes.Message : deSerializedRes.Message + " APPROVED"),
                            TextResponse = deSerializedRes.ResultTxt,
                            UserTrace = request.Transaction.UserTrace
                        };
                        ExtData extData = new ExtData();
                        if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                        {
                            // ParseExtData normally catches its own errors and returns an object.
                            // This catch sets extData to null for anything else, which skips every
                            // ExtData-based field below.
                            try
                            {
                                extData = ParseExtData(deSerializedRes.ExtData);
                            }
                            catch
                            {
                                extData = null;
                            }
                        }

                        response.TranResponse.AuthCode = deSerializedRes.AuthCode;
                        // TranCode is DEBIT when the raw ExtData text contains DEBIT anywhere, and
                        // CREDIT otherwise. A null ExtData makes Contains throw, which lands in
                        // the catch below and still reports approval.
                        if (deSerializedRes.ExtData.Contains("DEBIT"))
                        {
                            response.TranResponse.TranCode = "DEBIT";
                        }
                        else
                        {
                            response.TranResponse.TranCode = "CREDIT";
                        }
                        // TryParse leaves 0 when a field is empty or non-numeric, so a missing
                        // amount shows as 0.00 instead of aborting. For example, "4599" becomes
                        // 45.99 after dividing by 100 and rounding away from zero.
                        decimal requestedAmount = new decimal();
                        decimal.TryParse(deSerializedRes.RequestedAmount, out requestedAmount);
                        decimal approvedAmount = new decimal();
                        decimal.TryParse(deSerializedRes.ApprovedAmount, out approvedAmount);
                        response.TranResponse.Amount.Purchase = Math.Round(requestedAmount/100, 2, MidpointRounding.AwayFromZero);
                        response.TranResponse.Amount.Authorize = Math.Round(approvedAmount/100, 2, MidpointRounding.AwayFromZero);
                        response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                        response.TranResponse.CaptureStatus = deSerializedRes.Message;
                        response.TranResponse.CardType = deSerializedRes.CardType;
                        response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                        response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                        response.TranResponse.MerchantID = request.Transaction.MerchantID;
                        response.TranResponse.TerminalID = request.Transaction.TerminalID;
                        response.TranResponse.OperatorID = request.Transaction.OperatorID;
                        response.TranResponse.RecordNo = deSerializedRes.RefNum;

                        if (extData != null)
                        {
                            response.TranResponse.Amount.CashBack = Math.Round(((decimal)extData.CashBackAmount / 100), 2, MidpointRounding.AwayFromZero);
                            response.TranResponse.Amount.Gratuity = Math.Round(((decimal)extData.TipAmount / 100), 2, MidpointRounding.AwayFromZero);
                            response.TranResponse.CardHolder = extData.PLNameOnCard;
                            response.TranResponse.ExpDate = extData.ExpDate;
                            response.TranResponse.InvoiceNo = extData.ECRRefNum;
                            // PrintData carries extra receipt lines: the SN line always, and an
                            // AID line only when AID is non-empty. CreatePaymentReceipt and
                            // CreateDirectPaymentReceipt append this text as it is.
                            response.PrintData = $"\\LSN: \\R{  extData.SN}\n";
                            if( ! String.IsNullOrEmpty( extData.AID))
                            {
                                response.PrintData = $"{ response.PrintData}\\LAID: \\R{ extData.AID}\n";
                            }

                            // Unlike the other operations in this class, unlisted entry modes fall
                            // back to "Manual" here.
                            switch (extData.PLEntryMode)
                            {
                                case (int)EnumEntryMode.EMV_CONTACT_READER:
                                    response.TranResponse.EntryMethod = "Manual";
                                    break;
                                case (int)EnumEntryMode.MAGSWIPE_READER:
                                    response.TranResponse.EntryMethod = "Swipe";
                                    break;
                                case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                                    response.TranResponse.EntryMethod = "Contactless";
                                    break;
                                case (int)EnumEntryMode.MANUAL_KEY:
                                    response.TranResponse.EntryMethod = "Scanner";
                                    break;
                                case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                                    response.TranResponse.EntryMethod = "Chip";
                                    break;
                                case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                                    response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                                    break;
                                default:
                                    response.TranResponse.EntryMethod = "Manual";
                                    break;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // The fallback status stays APPROVE, with the exception message as its
                        // text. The request's own purchase is recorded as the authorized amount,
                        // since the reply's figures may not have been read.
                        response.CmdResponse = new CmdResponse()
                        {
                            CmdStatus = "APPROVE",
                            TextResponse = exp.Message,
                            UserTrace = request.Transaction.UserTrace
                        };
                        // A new TranResponse replaces the partly filled one, so fields set before
                        // the exception are discarded and rebuilt from the reply below.
                        response.TranResponse = new TranResponse()
                        {
                            InvoiceNo = request.Transaction.InvoiceNo,
                            Amount = new Amount()
                            {
                                Authorize = request.Transaction.Amount.Purchase
                            }
                        };
                        // Inside the approved branch deSerializedRes cannot be null. The reply's
                        // amounts, or 0 when unparseable, replace the request-based Authorize set
                        // just above.
                        if (deSerializedRes != null)
                        {
                            response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                            response.TranResponse.CaptureStatus = deSerializedRes.Message;
                            response.TranResponse.CardType = deSerializedRes.CardType;
                            response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                            response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                            response.TranResponse.MerchantID = request.Transaction.MerchantID;
                            response.TranResponse.TerminalID = request.Transaction.TerminalID;
                            response.TranResponse.OperatorID = request.Transaction.OperatorID;
                            decimal requestedAmount = new decimal();
                            decimal.TryParse(deSerializedRes.RequestedAmount, out requestedAmount);
                            decimal approvedAmount = new decimal();
                            decimal.TryParse(deSerializedRes.ApprovedAmount, out approvedAmount);
                            response.TranResponse.Amount.Purchase = Math.Round(requestedAmount / 100, 2, MidpointRounding.AwayFromZero);
                            response.TranResponse.Amount.Authorize = Math.Round(approvedAmount / 100, 2, MidpointRounding.AwayFromZero);
                            response.TranResponse.RecordNo = deSerializedRes.RefNum;
                        }
                    }
                #endregion
                }
                else if (deSerializedRes != null && deSerializedRes.ResultCode == "100011")
                {
                    // Code "100011" is reported as DUPLICATE TRANSACTION rather than DECLINED, so
                    // callers can tell the two apart.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DUPLICATE TRANSACTION",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = request.Transaction.UserTrace
                    };
                }
                else if (deSerializedRes != null)
                {    // when declined
                    // Any other code is DECLINED. If deserialization returned null without
                    // throwing, no branch runs and the response keeps whatever CmdResponse its
                    // constructor set.
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DECLINED"
                        ,TextResponse = deSerializedRes.ResultTxt
                        ,UserTrace = request.Transaction.UserTrace
                    };
                }
                return response;
        }

        /// <summary>
        /// Opens the terminal menu through paxTerminal using the shared static connection settings.
        /// The reply's AmountInfo is read and then discarded.
        /// </summary>
        public async Task TerimnalFunctionSale()
        {
            var menuResponse = await paxTerminal.DoMenu(_version, "menu", _ipAddress, _portNumber);
            _ = menuResponse.AmountInfo;
        }

        /// <summary>
        /// Shows the amount due with three currency-formatted tip buttons plus No Tips, and returns
        /// the amount matching the pressed button. Buttons "1" to "3" map to tip1 to tip3. Any
        /// other ButtonNum, including the No Tips button, returns 0.
        /// </summary>
        private async System.Threading.Tasks.Task<decimal> ShowGratuityDialog(decimal amountDue, decimal tip1, decimal tip2, decimal tip3)
        {
            ManageRequest request = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_DISPLAYMESSAGE,
                Title = string.Format("Payment amount: {0:c}. Tips?", amountDue),
                Button1 = string.Format("{0:c}", tip1),
                Button2 = string.Format("{0:c}", tip2),
                Button3 = string.Format("{0:c}", tip3),
                Button4 = "No Tips",
                TimeOut = 300

            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            string resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(request)); // 4: DISPLAY MESSAGE
            JsonHelpers<ManageResponse> deSerialzer = new JsonHelpers<ManageResponse>();
            ManageResponse deserializedRes = deSerialzer.JsonDeserializer(resultString);
            switch (deserializedRes.ButtonNum)
            {
                case "1":
                    return tip1;
                case "2":
                    return tip2;
                case "3":
                    return tip3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Prints the merchant copy of a sale on the terminal printer. When the request, response
        /// or TranResponse is missing, the receipt text is empty, but an empty print request is
        /// still sent.
        /// </summary>
        public async Task PrintPaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            var printCustomerReceiptReq = CreatePaymentReceipt(request, response, signed, saleOrder);
            ManageRequest printManageReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = printCustomerReceiptReq
            };

            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            // The print reply is not inspected, so only exceptions from SendRequest reach the
            // caller; the other print methods behave the same way.
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printManageReq));
        }

        /// <summary>
        /// Prints an order receipt built from the sale order alone. It lists items and totals, and
        /// gives every payment its own tip and signature lines.
        /// </summary>
        public async Task PrintStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            var receipt = CreateStandAlonePaymentReceipt(saleOrder);

            var printReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = receipt
            };

            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printReq));
        }

        /// <summary>
        /// Prints the order-based customer copy, which lists payments without tip or signature
        /// lines.
        /// </summary>
        public async Task PrintCustomerReceipt(SaleOrderDto saleOrder)
        {
            var serializer = new JsonHelpers<ManageRequest>();

            var customerReceipt = CreateCustomerReceipt(saleOrder);
            var printCustomerReceiptReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = customerReceipt
            };

            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printCustomerReceiptReq));
        }

        /// <summary>
        /// Prints a short sign-in slip with the business name, the provider name when present, and
        /// the sign-in date and time.
        /// </summary>
        public async Task PrintProviderSignIn(DateTime signInTime,ProviderDto provider)
        {
            var receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(provider.Name))
            {
                receipt += @"\CProvider: " + provider.Name?.ToUpper() + "\n";
            }
            // Dates print as MM/dd/yyyy and times on a 12-hour clock with seconds, for example
            // 02:05:09 PM.
            receipt += $@"\LSign-in Date:\R{signInTime:MM/dd/yyyy}" + "\n";
            receipt += $@"\LSign-in Time:\R{signInTime:hh:mm:ss tt}" + "\n";
            receipt += "\n";
            receipt += $@"\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}";
            receipt += "\n\n\n\n";

            var printReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = receipt
            };

            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printReq));
        }

        /// <summary>
        /// Prints a provider report with clock records, then either per-order or per-day sales,
        /// then a summary. The sales, cost, net sales and commission lines are left out when
        /// App.NonCommission is set, but tips, payable, split, hours and cash collected always
        /// print.
        /// </summary>
        public async Task PrintProviderSignOutReport(string ProviderName, ProviderReportDto ProviderReport
            , DateTime StartDate, DateTime EndDate, bool printFullReport)
        {
            var receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            receipt += @"\CPROVIDER REPORT" + "\n";
            if (!String.IsNullOrEmpty(ProviderName))
            {
                receipt += @"\CProvider:" + ProviderName?.ToUpper() + "\n";
            }
            receipt += $@"\CFrom: {StartDate:MM/dd/yyyy}" + "\n";
            receipt += $@"\CTo: {EndDate:MM/dd/yyyy}" + "\n";
            receipt += @"\LCLOCK-IN/OUT" + "\n";
            // An empty WorkRecords list prints a placeholder line, and the foreach below then adds
            // nothing.
            if (!ProviderReport.WorkRecords.Any())
            {
                receipt += @"\CNo clock-in/out data" + "\n";
            }
            foreach (var item in ProviderReport.WorkRecords)
            {
                // The 1900 cut-off also excludes default DateTime values, which fall in year 1.
                if (item.EndTime > new DateTime(1900,1,1))// To print those rows that have clocked out only
                {
                    receipt += String.Format(@"\LIn\R{0:MM/dd/yyyy hh:mm tt}", item.StartTime) + "\n";
                    receipt += String.Format(@"\LOut\R{0:MM/dd/yyyy hh:mm tt}", item.EndTime) + "\n";
                    receipt += String.Format(@"\LWorking hours\R{0}", item.WorkingTimeInHours) + "\n";
                }
            }
            // printFullReport chooses per-order lines; otherwise sales are summarized per day, and
            // tips print only when positive in both layouts.
            if (printFullReport)
            {
                receipt += @"\LSALES DETAILS" + "\n";
                if (!ProviderReport.OrderItems.Any())
                {
                    receipt += @"\CNo sale data" + "\n";
                }
                foreach (var item in ProviderReport.OrderItems)
                {
                    receipt += String.Format(@"\L#{0}\R{1:c}", item.OrderNumber ,item.SubtotalBeforeTax) + "\n";
                    // The item's NameNotes line appears only when App.ReportVeryDetailed is set.
                    if (App.ReportVeryDetailed)
                    {
                        receipt += @"\L" + item.NameNotes + "\n";
                    }
                    if (item.Tip > 0)
                    {
                        receipt += String.Format(@"\LTips\R{0:c}", item.Tip) + "\n";
                    }
                }
            }
            else
            {
                receipt += @"\LSALES BY DAY" + "\n";
                if (!ProviderReport.DaySaleReports.Any())
                {
                    receipt += @"\CNo sale data" + "\n";
                }
                foreach (var item in ProviderReport.DaySaleReports)
                {
                    receipt += String.Format(@"\L{0:MM/dd/yyyy}\R{1:c}", item.Date, item.Subtotal) + "\n";
                    if (item.Tip > 0)
                    {
                        receipt += String.Format(@"\LTips:{0:c}", item.Tip) + "\n";
                    }
                }
            }
            receipt += "\n";
            receipt += @"\LSUMMARY" + "\n";
            if (!App.NonCommission)
            {
                receipt += String.Format(@"\LSales:\R{0:c}", ProviderReport.Sales) + "\n";
                // Cost deduction prints only when non-zero, but Net sales always prints Sales
                // minus StandardCost, for example 500.00 - 40.00 = 460.00.
                if (ProviderReport.StandardCost != 0)
                {
                    receipt += String.Format(@"\LCost deduction:\R{0:c}", ProviderReport.StandardCost) + "\n";
                }
                receipt += String.Format(@"\LNet sales:\R{0:c}", ProviderReport.Sales - ProviderReport.StandardCost) + "\n";
                receipt += String.Format(@"\LCommission:\R{0:c}", ProviderReport.Commission) + "\n";
            }
            receipt += String.Format(@"\LGratuity/Tips:\R{0:c}", ProviderReport.Tips) + "\n";
            receipt += String.Format(@"\LPayable:\R{0:c}", ProviderReport.Payable) + "\n";

            // The left side of the split is TaxableCashPaymentRate times Commission, and the right
            // side is Payable minus that. With Commission 200.00, rate 0.4 and Payable 350.00, the
            // line shows 80.00 / 270.00.
            var cashCommissionPrice = ProviderReport.TaxableCashPaymentRate * ProviderReport.Commission;

            receipt += String.Format(@"\LSplit payment:\R{0:c} / {1:c}",
                                     cashCommissionPrice,
                                     ProviderReport.Payable - cashCommissionPrice) + "\n";

            // N2 always prints two decimals, so 7.5 hours shows as 7.50 hrs.
            receipt += String.Format(@"\LWorking hours:\R{0:N2} hrs", ProviderReport.TotalWorkHours) + "\n";
            receipt += String.Format(@"\LCash collected:\R{0:c}", ProviderReport.CashCollected) + "\n\n";
            receipt += $@"\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}";
            receipt += "\n\n\n\n";

            var printReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = receipt
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printReq));
        }

        /// <summary>
        /// Sends a cash drawer request under the OPENDRAWER command with empty print data, and does
        /// not read the reply.
        /// </summary>
        public async Task OpenCashDrawer()
        {
            ManageRequest request = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_CASHDRAWER,
                PrintData = ""
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("OPENDRAWER", serializer.JsonSerializer(request));
        }

        /// <summary>
        /// Converts the lines first, on the caller's thread, so a null PrintData throws
        /// synchronously from this call. The send itself runs on the thread pool, and the returned
        /// task completes when that send finishes.
        /// </summary>
        public Task PrintText(PrintTextRequest req)
        {
            var printData = ConvertToPrintData(req.PrintData);
            return Task.Run(async () =>
            {
                var printManageReq = new ManageRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                    PrintData = printData
                };
                JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
                await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printManageReq));
            });

        }

        /// <summary>
        /// Adds a newline after every line's content, so lines "A" and "B" give "A\nB\n" and an
        /// empty list gives an empty string.
        /// </summary>
        private string ConvertToPrintData(PrintMessage printData)
        {
            string returnStr = string.Empty;
            foreach (var item in printData.PrintLines)
            {
                returnStr = returnStr + item.content + '\n';
            }
            return returnStr;
        }
        /// <summary>
        /// Drops the first nine characters of long order numbers, so "ABCDEFGHI42" becomes "42".
        /// Null or empty input gives "", and anything shorter than nine characters is returned
        /// unchanged. A value of exactly nine characters yields an empty string.
        /// </summary>
        private string GetShortOrderNumber(string orderNumber)
        {
            string shortOrderNumber;
            if (!string.IsNullOrEmpty(orderNumber))
            {
                if (orderNumber.Length < 9)
                {
                    return orderNumber;
                }

                try
                {
                    shortOrderNumber = $"{ orderNumber.Substring(9) }";
                }
                catch
                {
                    shortOrderNumber = orderNumber;
                }
            }
            else
            {
                return string.Empty;
            }
            return shortOrderNumber;
        }

        /// <summary>
        /// Prints a customer copy from a sale request and its response. The request's PrintData
        /// label/value pairs are listed as order lines.
        /// </summary>
        public async Task PrintCustomerReceipt(EMVSaleRequest req, EMVSaleResponse resp)
        {
            var serializer = new JsonHelpers<ManageRequest>();
            var customerReceipt = CreateCustomerReceipt(req, resp);
            var printCustomerReceiptReq = new ManageRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                    PrintData = customerReceipt
                };
                Task printCustomerReceiptTasks = poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printCustomerReceiptReq));

                await printCustomerReceiptTasks;
        }

        /// <summary>
        /// Builds the merchant copy text for a sale: business header, ticket, optional order items,
        /// card details, amounts, disclaimer and signature area. Returns an empty string when the
        /// request, the response or its TranResponse is null.
        /// </summary>
        private string CreatePaymentReceipt(EMVSaleRequest request, EMVSaleResponse response, bool signed, SaleOrderDto saleOrder)
        {
            if (request == null)
            {
                return "";
            }
            if (response == null || response.TranResponse == null)
            {
                return "";
            }

            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            string invcNo = "";
            // InvoiceNo is shortened through GetShortOrderNumber only when it has nine or more
            // characters. The Order # line further down still prints it in full.
            if (!string.IsNullOrEmpty(response.TranResponse.InvoiceNo))
            {
                invcNo = response.TranResponse.InvoiceNo.Length < 9
                                                ? response.TranResponse.InvoiceNo
                                                : GetShortOrderNumber(response.TranResponse.InvoiceNo);
            }
            receipt += @"\C\3TICKET #: " + invcNo + "\n";
            // saleOrder may be null, in which case the ticket has no item lines.
            if (saleOrder != null)
            {
                foreach (var item in saleOrder.SaleOrderItems)
                {
                    receipt += $@"\LL{item.Quantity}x {item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
                }
            }
            receipt += @"\CCREDIT SALE" + "\n";
            if (!String.IsNullOrEmpty(response.TranResponse.RecordNo))
            {
                receipt += @"\LTransaction #:\R" + response.TranResponse.RecordNo + "\n";
            }
            // Requires response.CmdResponse to be set; only a blank or whitespace status is
            // skipped.
            if (!String.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            if (response.TranResponse != null)
            {
                if (!String.IsNullOrEmpty(response.TranResponse.AcctNo))
                {
                    // The account number is printed after a fixed twelve-asterisk prefix.
                    receipt += @"\LAccount #:\R************" + response.TranResponse.AcctNo + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.AuthCode))
                {
                    receipt += @"\LAuth. Code:\R" + response.TranResponse.AuthCode + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.CardType))
                {
                    receipt += @"\LCard type:\R" + response.TranResponse.CardType + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.EntryMethod))
                {
                    receipt += @"\LEntry:\R" + response.TranResponse.EntryMethod + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.InvoiceNo))
                {
                    receipt += @"\LOrder #:\R" + response.TranResponse.InvoiceNo + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.OperatorID))
                {
                    receipt += @"\LOperator:\R" + response.TranResponse.OperatorID + "\n";
                }
            }
            // For EMVSale replies, PrintData adds the SN line and, when present, the AID line
            // here.
            if (!string.IsNullOrEmpty(response.PrintData))
            {
                receipt += response.PrintData + "\n";
            }
            if (response.TranResponse != null)
            {
                if (response.TranResponse.Amount != null)
                {
                    receipt += String.Format(@"\LSales:\R{0:c}", response.TranResponse.Amount.Purchase) + "\n";
                    if (response.TranResponse.Amount.Gratuity > 0)
                    {
                        receipt += String.Format(@"\LTips:\R{0:c}", response.TranResponse.Amount.Gratuity) + "\n";
                    }
                    if (response.TranResponse.Amount.CashBack > 0)
                    {
                        receipt += String.Format(@"\LCash back:\R{0:c}", response.TranResponse.Amount.CashBack) + "\n";
                    }
                    if (response.TranResponse.Amount.Authorize > 0)
                    {
                        receipt += String.Format(@"\LPaid amount:\R{0:c}", response.TranResponse.Amount.Authorize) + "\n";
                    }
                    // Prints the notice when the requested purchase exceeds the authorized amount
                    // by more than one cent. 50.00 requested against 30.00 authorized leaves
                    // 20.00, so the notice prints; 50.00 against 49.99 leaves exactly 0.01, so it
                    // does not.
                    if (request.Transaction.Amount.Purchase - response.TranResponse.Amount.Authorize > 0.01m)
                    {
                        receipt += @"\C*ADDITIONAL PAYMENT REQUIRED*" + "\n";
                    }
                    // TranCode on the caller's response is set to empty when null. This changes
                    // the passed object but adds nothing to the receipt.
                    if (string.IsNullOrEmpty(response.TranResponse.TranCode))
                    {
                        response.TranResponse.TranCode = string.Empty;
                    }
                    // With no tip captured, blank Tip and Total lines are left on the slip.
                    if (response.TranResponse.Amount.Gratuity <= 0)
                    {
                        receipt += @"\LTip:\R___________" + "\n";
                        receipt += @"\LTotal:\R___________" + "\n";
                    }
                }
                receipt += "\\$Disclaimer\n\n";
                // signed replaces the blank signature line with a note that a digital signature
                // was captured.
                if (signed)
                {
                    receipt += @"\CDigital signature captured" + "\n";
                }
                else
                {
                    receipt += @"\Cx____________________" + "\n";
                }
                if (!String.IsNullOrEmpty(response.TranResponse.CardHolder))
                {
                    receipt += @"\C" + response.TranResponse.CardHolder + "\n";
                }
                receipt += "\n";
                receipt += @"\CMerchant copy" + "\n";
                if (!String.IsNullOrEmpty(App.TerminalName))
                {
                    receipt += @"\CPrinted from " + App.TerminalName + "\n";
                }
                receipt += "\n\n\n";
            }
            return receipt;
        }

        /// <summary>
        /// Builds an order receipt from the sale order alone: header, customer, items, tax, tips,
        /// cash back, total, coupon savings, and a block for each payment with tip and signature
        /// lines.
        /// </summary>
        private string CreateStandAlonePaymentReceipt(SaleOrderDto saleOrder)
        {
            var receipt = String.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate: {DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime: {DateTime.Now:hh:mm tt}" + "\n";

            if (!String.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                receipt += @"\LCustomer: " + saleOrder.CustomerFullName + "\n";
            }
            if (!String.IsNullOrEmpty(saleOrder.CustomerPhone))
            {
                receipt += @"\LPhone: " + saleOrder.CustomerPhone + "\n";
            }
            receipt += "\n";

            // The ticket number falls back to the terminal name and local id joined by a dash, so
            // terminal Front and id 17 give "Front-17".
            var invcNo = !string.IsNullOrEmpty(saleOrder.ShortOrderNumber)
                                    ? saleOrder.ShortOrderNumber
                                    : $"{App.TerminalName}-{saleOrder.LocalId}";

            receipt += @"\C\3TICKET #: " + invcNo + "\n";

            foreach (var item in saleOrder.SaleOrderItems)
            {
                // Whole quantities print without a fractional part through Math.Truncate, while a
                // quantity such as 1.5 prints as 1.5.
                if (item.Quantity - Math.Truncate(item.Quantity) > 0)
                {
                    receipt += $@"\L{item.Quantity}x {item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
                }
                else
                {
                    receipt += $@"\L{Math.Truncate(item.Quantity)}x {item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
                }
            }
            receipt += @"\C* * *" + "\n";
            if (saleOrder.SaleTax > 0)
            {
                receipt += String.Format(@"\LSALETAX:\R{0:c}", saleOrder.SaleTax) + "\n";
            }
            if (saleOrder.Tips > 0)
            {
                receipt += String.Format(@"\LTIPS:\R{0:c}", saleOrder.Tips) + "\n";
            }
            if (saleOrder.Cashback > 0)
            {
                receipt += String.Format(@"\LCASH BACK:\R{0:c}", saleOrder.Cashback) + "\n";
            }
            receipt += String.Format(@"\LTOTAL:\R{0:c}", saleOrder.GrandTotal) + "\n";
            // Coupon payments are matched regardless of letter case by uppercasing PaymentMethod,
            // and their amounts are summed.
            var discountCouponAmount = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (discountCouponAmount > 0)
            {
                // You pay subtracts the coupon total from GrandTotal, so 30.00 with a 5.00 coupon
                // prints 25.00 and a 5.00 saving.
                receipt += string.Format("\\R** You pay   {0:c} **", saleOrder.GrandTotal - discountCouponAmount); 
                receipt += string.Format("\\R** Coupon saving  {0:c} **", discountCouponAmount); 
            }
            
            receipt += @"\CPAYMENTS" + "\n";

            // Every payment, coupons included, gets its own block with a disclaimer and a
            // signature line.
            foreach (var item in saleOrder.Payments)
            {
                if (!String.IsNullOrEmpty(item.RecordNo))
                {
                    receipt += @"\LTransaction #:\R" + item.RecordNo + "\n";
                }
                if (!String.IsNullOrEmpty(item.AuthCode))
                {
                    receipt += @"\LAuth Code:\R" + item.AuthCode + "\n";
                }
                if (!String.IsNullOrEmpty(item.AcctNo))
                {
                    receipt += @"\LAccount #:\R************" + item.AcctNo + "\n";
                }
                receipt += String.Format(@"\LAMOUNT: \R{0:c}", item.Amount) + "\n";
                if (!String.IsNullOrEmpty(item.CardType))
                {
                    receipt += @"\LCard type:\R" + item.CardType + "\n";
                }
                if (!String.IsNullOrEmpty(item.CaptureStatus))
                {
                    receipt += @"\LStatus: " + item.CaptureStatus?.ToUpper() + "\n";
                }
                if (!String.IsNullOrEmpty(item.EntryMethod))
                {
                    receipt += @"\LEntry:\R" + item.EntryMethod + "\n";
                }
                receipt += "\\C\n";
                // Blank tip and total lines appear only for payments without gratuity.
                if (item.Gratuity <= 0)
                {
                    receipt += @"\LTip:\R___________" + "\n\n";
                    receipt += @"\LTotal:\R___________" + "\n";
                }

                receipt += "\\$Disclaimer\n\n";
                receipt += @"\Cx____________________" + "\n";
            }


            // A BalanceDue above one cent adds the additional payment notice.
            if (saleOrder.BalanceDue > 0.01m)
            {
                receipt += @"\C*ADDITIONAL PAYMENT REQUIRED*" + "\n";
            }
            receipt += "\n";
            receipt += @"\CMerchant copy" + "\n";
            receipt += "\n\n\n\n";

            return receipt;
        }

        /// <summary>
        /// Prints both copies of a sale taken outside an order. Both texts are built before
        /// anything is sent.
        /// </summary>
        public async Task PrintDirectPaymentReceipt(EMVSaleResponse response, bool signed)
        {
            var merchantReceipt = CreateDirectPaymentReceipt(response, signed, true);
            var customerReceipt = CreateDirectPaymentReceipt(response, signed, false);

            var printCustomerReceiptReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = merchantReceipt
            };
            var printMerchantReceiptReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = customerReceipt
            };
            
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            // The merchant copy is sent first and the customer copy second. Each send is awaited,
            // so the second request starts only after the first returns.
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printCustomerReceiptReq));
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printMerchantReceiptReq));
        }

        /// <summary>
        /// Builds either copy of a direct sale receipt from the response alone. Unlike
        /// CreatePaymentReceipt, the card fields print even when empty, and the signature area
        /// appears only on the merchant copy.
        /// </summary>
        private string CreateDirectPaymentReceipt(EMVSaleResponse response, bool signed, bool merchantCopy) // if flase, Customber copy
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            receipt += @"\CCREDIT SALE" + "\n";
            // Requires TranResponse, its Amount and CmdResponse to be set, because they are read
            // without checks.
            receipt += @"\LTransaction #:\R" + response.TranResponse.RecordNo + "\n";
            if (!String.IsNullOrWhiteSpace(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            receipt += @"\LAccount #:\R************" + response.TranResponse.AcctNo + "\n";
            receipt += @"\LAuth. Code:\R" + response.TranResponse.AuthCode + "\n";
            receipt += @"\LCard type:\R" + response.TranResponse.CardType + "\n";
            receipt += @"\LEntry:\R" + response.TranResponse.EntryMethod + "\n";
            receipt += @"\LOrder #:\R" + response.TranResponse.InvoiceNo + "\n";
            receipt += @"\LOperator:\R" + response.TranResponse.OperatorID + "\n";
            if (!string.IsNullOrEmpty(response.PrintData))
            {
                receipt += response.PrintData + "\n";
            }
            receipt += String.Format(@"\LSales:\R{0:c}", response.TranResponse.Amount.Purchase) + "\n";
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                receipt += String.Format(@"\LTips:\R{0:c}", response.TranResponse.Amount.Gratuity) + "\n";
            }
            if (response.TranResponse.Amount.CashBack > 0)
            {
                receipt += String.Format(@"\LCash back:\R{0:c}", response.TranResponse.Amount.CashBack) + "\n";
            }
            receipt += String.Format(@"\LPaid amount:\R{0:c}", response.TranResponse.Amount.Authorize) + "\n";
            if (string.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = string.Empty;
            }
            if (response.TranResponse.Amount.Gratuity <= 0)
            {
                receipt += @"\LTip:\R___________" + "\n";
                receipt += @"\LTotal:\R___________" + "\n";
            }
            receipt += "\\$Disclaimer\n\n";
            if (merchantCopy)
            {
                if (signed)
                {
                    receipt += @"\CDigital signature captured" + "\n";
                }
                else
                {
                    receipt += @"\Cx____________________" + "\n";
                }
            }
            receipt += @"\C" + response.TranResponse.CardHolder + "\n";
            receipt += "\n";
            if (merchantCopy)
            {
                receipt += @"\CMerchant copy" + "\n";
            }
            else
            {
                receipt += @"\CCustomer copy" + "\n";
            }
            receipt += "\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Builds the customer copy for a sale: ticket from the shortened InvoiceNo, the request's
        /// label/value lines, card details and amounts, plus blank tip lines when no tip was taken.
        /// </summary>
        private string CreateCustomerReceipt(EMVSaleRequest request, EMVSaleResponse response)
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate: {DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime: {DateTime.Now:hh:mm tt}";
            // GetShortOrderNumber always applies here, so an invoice of nine or more characters
            // loses its first nine.
            receipt += @"\C\3TICKET #: " + GetShortOrderNumber(response.TranResponse.InvoiceNo) + "\n";
            receipt += "\n";
            foreach (var item in request.PrintData)
            {
                receipt += @"\L" + item.Label + @"\R" + item.Data + "\n";
            }
            receipt += @"\CCREDIT SALE" + "\n";
            receipt += @"\LTransaction #:\R" + response.TranResponse.RecordNo + "\n";
            receipt += @"\LAccount #:\R************" + response.TranResponse.AcctNo + "\n";
            receipt += @"\LAuth Code:\R" + response.TranResponse.AuthCode + "\n";
            if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            receipt += @"\LCard type:\R" + response.TranResponse.CardType + "\n";
            receipt += @"\LEntry:\R" + response.TranResponse.EntryMethod + "\n";
            // Sales prints only when positive, while the paid amount line always prints.
            if (response.TranResponse.Amount.Purchase > 0)
            {
                receipt += String.Format(@"\LSALES:\R{0:c}", response.TranResponse.Amount.Purchase) + "\n";
            }
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                receipt += String.Format(@"\LTIPS:\R{0:c}", response.TranResponse.Amount.Gratuity) + "\n";
            }
            if (response.TranResponse.Amount.CashBack > 0)
            {
                receipt += String.Format(@"\LCASH BACK:\R{0:c}", response.TranResponse.Amount.CashBack) + "\n";
            }
            receipt += String.Format(@"\LPAID AMOUNT:\R{0:c}", response.TranResponse.Amount.Authorize) + "\n";
            if (string.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = string.Empty;
            }
            if (response.TranResponse.Amount.Gratuity <= 0)
            {
                receipt += @"\LTip:\R___________" + "\n";
                receipt += @"\LGrand Total:\R___________" + "\n";
            }
            receipt += "\n";
            receipt += @"\CCustomer copy" + "\n";
            if (!String.IsNullOrEmpty(App.TerminalName))
            {
                receipt += @"\CPrinted from " + App.TerminalName + "\n";
            }
            receipt += "\n\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Builds the order-based customer copy with the same header, items and totals as the
        /// stand-alone receipt. Each payment block ends with a separator instead of tip and
        /// signature lines.
        /// </summary>
        private string CreateCustomerReceipt(SaleOrderDto saleOrder)
        {
            var receipt = String.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate: {DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime: {DateTime.Now:hh:mm tt}" + "\n";

            if (!String.IsNullOrEmpty(saleOrder.CustomerFullName))
            {
                receipt += @"\LCustomer: " + saleOrder.CustomerFullName + "\n";
            }
            if (!String.IsNullOrEmpty(saleOrder.CustomerPhone))
            {
                receipt += @"\LPhone: " + saleOrder.CustomerPhone + "\n";
            }
            receipt += "\n";

            var invcNo = !string.IsNullOrEmpty(saleOrder.ShortOrderNumber)
                                    ? saleOrder.ShortOrderNumber
                                    : $"{App.TerminalName}-{saleOrder.LocalId}";

            receipt += @"\C\3TICKET #: " + invcNo + "\n";

            foreach (var item in saleOrder.SaleOrderItems)
            {
                if ((item.Quantity - Math.Truncate(item.Quantity)) > 0)
                {
                    receipt += $@"\L{item.Quantity}x {item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
                }
                else
                {
                    receipt += $@"\L{Math.Truncate(item.Quantity)}x {item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
                }
            }

            receipt += @"\C* * *" + "\n";
            if (saleOrder.SaleTax > 0)
            {
                receipt += String.Format(@"\LSALETAX:\R{0:c}", saleOrder.SaleTax) + "\n";
            }
            if (saleOrder.Tips > 0)
            {
                receipt += String.Format(@"\LTIPS:\R{0:c}", saleOrder.Tips) + "\n";
            }
            if (saleOrder.Cashback > 0)
            {
                receipt += String.Format(@"\LCASH BACK:\R{0:c}", saleOrder.Cashback) + "\n";
            }
            
            receipt += String.Format(@"\LTOTAL:\R{0:c}", saleOrder.GrandTotal) + "\n";

            // Coupon savings use the same rule as the stand-alone receipt, with a 30.00 total and
            // 5.00 coupon giving 25.00 to pay.
            var discountCouponAmount = saleOrder.Payments.Where(x => x.PaymentMethod.ToUpper().Equals("COUPON")).Sum(x => x.Amount);
            if (discountCouponAmount > 0)
            {
                receipt += string.Format("\\R** You pay   {0:c} **", saleOrder.GrandTotal - discountCouponAmount);
                receipt += string.Format("\\R** Coupon saving  {0:c} **", discountCouponAmount);
            }

            receipt += @"\CPAYMENTS" + "\n";

            foreach (var item in saleOrder.Payments)
            {
                if (!String.IsNullOrEmpty(item.RecordNo))
                {
                    receipt += @"\LTransaction #:\R" + item.RecordNo + "\n";
                }
                if (!String.IsNullOrEmpty(item.AuthCode))
                {
                    receipt += @"\LAuth Code:\R" + item.AuthCode + "\n";
                }
                if (!String.IsNullOrEmpty(item.AcctNo))
                {
                    receipt += @"\LAccount #:\R************" + item.AcctNo + "\n";
                }
                receipt += String.Format(@"\LAMOUNT: \R{0:c}", item.Amount) + "\n";
                if (!String.IsNullOrEmpty(item.CardType))
                {
                    receipt += @"\LCard type:\R" + item.CardType + "\n";
                }
                if (!String.IsNullOrEmpty(item.CaptureStatus))
                {
                    receipt += @"\LStatus: " + item.CaptureStatus?.ToUpper() + "\n";
                }
                if (!String.IsNullOrEmpty(item.EntryMethod))
                {
                    receipt += @"\LEntry:\R" + item.EntryMethod + "\n";
                }
                receipt += "\\C* * *\n";
            }

            receipt += "\n";
            receipt += @"\CCustomer copy" + "\n";
            receipt += "\n\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Formats the settlement slip from a filled BatchCloseResponse. The SN # line shows
        /// OperatorID, which BatchClose fills from the ExtData SN value.
        /// </summary>
        private string CreateCloseBatchReceipt(BatchCloseResponse response)
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            receipt += @"\CBATCH SETTLEMENT" + "\n";
            receipt += @"\LMID:\R" + response.BatchClose.MerchantID + "\n";
            receipt += @"\LSN #:\R" + response.BatchClose.OperatorID + "\n";
            receipt += @"\LBatch #:\R" + response.BatchClose.BatchNo + "\n";
            if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus:\R" + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            receipt += String.Format(@"\LCredit count:\R{0}", response.BatchClose.CreditPurchaseCount) + "\n";
            receipt += String.Format(@"\LCredit Amount :\R{0:c}", response.BatchClose.CreditPurchaseAmount) + "\n";
            receipt += String.Format(@"\LDebit count:\R{0}", response.BatchClose.DebitPurchaseCount) + "\n";
            receipt += String.Format(@"\LDebit Amount :\R{0:c}", response.BatchClose.DebitPurchaseAmount) + "\n";
            // AMOUNT adds the credit and debit totals, for example 150.75 + 20.00 = 170.75.
            receipt += String.Format(@"\LAMOUNT:\R{0:c}", response.BatchClose.CreditPurchaseAmount + response.BatchClose.DebitPurchaseAmount) + "\n";
            receipt += "\n";
            receipt += "\n\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Voids the earlier transaction identified by RecordNo as OrigRefNum, with the invoice
        /// number as ECRRefNum, as a credit tender. A result other than "000000" is
        /// FAILED, not DECLINED.
        /// </summary>
        public async Task<VoidSaleByRecordNoResponse> VoidSale(VoidSaleByRecordNoRequest request, bool isASeries)
        {
            VoidSaleByRecordNoResponse response = new VoidSaleByRecordNoResponse();

                // No amount is sent; the void refers to the earlier transaction only through
                // OrigRefNum.
                PaymentRequest voidReq = new PaymentRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_VOID,
                    ECRRefNum = request.Transaction.InvoiceNo,
                    OrigRefNum = request.Transaction.RecordNo,
                    TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT
                };
                JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
                string req = serializer.JsonSerializer(voidReq);
                string resultString = await poslinkService.SendRequest("PAYMENT", req);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
                PaymentResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);
                // This returns before any receipt printing, with TranResponse left as constructed.
                if (deSerializedRes.ResultCode != "000000")
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "FAILED",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = request.Transaction.UserTrace
                    };
                    return response;
                }

                if (!String.IsNullOrEmpty(deSerializedRes.Message))
                {
                    deSerializedRes.Message = deSerializedRes.Message?.ToUpper();
                }
                else
                {
                    deSerializedRes.Message = "_";
                }
                response.CmdResponse = new CmdResponse()
                {
                    CmdStatus = (deSerializedRes.Message.Contains("APPROVE") ? deSerializedRes.Message : deSerializedRes.Message + " APPROVED"),
                    TextResponse = deSerializedRes.ResultTxt,
                    UserTrace = request.Transaction.UserTrace
                };
                ExtData extData = new ExtData();
                if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                {
                    extData = ParseExtData(deSerializedRes.ExtData);
                }

                response.TranResponse.AuthCode = deSerializedRes.AuthCode;
                // Unlike the sale paths, these amounts are divided by 100 without rounding,
                // although "1234" still gives 12.34.
                response.TranResponse.Amount.Authorize = decimal.Parse(deSerializedRes.ApprovedAmount) / 100;
                response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                response.TranResponse.CaptureStatus = deSerializedRes.Message;
                response.TranResponse.CardType = deSerializedRes.CardType;
                response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                response.TranResponse.MerchantID = request.Transaction.MerchantID;
                response.TranResponse.TerminalID = request.Transaction.TerminalID;
                response.TranResponse.OperatorID = request.Transaction.OperatorID;
                response.TranResponse.RecordNo = deSerializedRes.RefNum;
                response.TranResponse.ExpDate = extData.ExpDate;

                if (extData != null)
                {
                    response.TranResponse.Amount.CashBack = (decimal)extData.CashBackAmount / 100;
                    response.TranResponse.Amount.Gratuity = (decimal)extData.TipAmount / 100;
                    response.TranResponse.CardHolder = extData.PLNameOnCard;
                    response.TranResponse.InvoiceNo = extData.ECRRefNum;
                    switch (extData.PLEntryMode)
                    {
                        case (int)EnumEntryMode.EMV_CONTACT_READER:
                            response.TranResponse.EntryMethod = "Manual";
                            break;
                        case (int)EnumEntryMode.MAGSWIPE_READER:
                            response.TranResponse.EntryMethod = "Swipe";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                            response.TranResponse.EntryMethod = "Contactless";
                            break;
                        case (int)EnumEntryMode.MANUAL_KEY:
                            response.TranResponse.EntryMethod = "Scanner";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                            response.TranResponse.EntryMethod = "Chip";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                            response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                            break;
                    }
                }
                // isASeries prints on the terminal itself: a first copy, then a prompt for a
                // customer copy.
                if (isASeries)
                {
                    await this.PrintVoidSaleReceipt(request, response);
                }
                return response;

        }

        /// <summary>
        /// Prints one copy, then asks on the terminal whether to print a customer copy, which
        /// prints only for ButtonNum "1". Both copies come from CreateVoidSaleReceipt with the same
        /// data, so they differ only if the clock moved between the two builds.
        /// </summary>
        private async Task PrintVoidSaleReceipt(VoidSaleByRecordNoRequest request, VoidSaleByRecordNoResponse response)
        {
            var printMerchantReceiptReq = CreateVoidSaleReceipt(request, response);
            var printMerchantCopyReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = printMerchantReceiptReq,
                PrintCopy = "1"
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printMerchantCopyReq));
            var manageReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_DISPLAYMESSAGE,
                Title = "Print customer copy?",
                Button1 = "OK",
                Button2 = "Cancel"
            };
            string resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(manageReq));
            JsonHelpers<ManageResponse> deSerializer = new JsonHelpers<ManageResponse>();
            ManageResponse deSerializedRes = deSerializer.JsonDeserializer(resultString);
            if (deSerializedRes.ButtonNum == "1")
            {
                printMerchantReceiptReq = CreateVoidSaleReceipt(request, response);
                var printCustomerCopyReq = new ManageRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                    PrintData = printMerchantReceiptReq,
                    PrintCopy = "1"
                };
                resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printCustomerCopyReq));
            }
        }

        /// <summary>
        /// Builds the void slip: the original purchase from the request, the voided amount from the
        /// reply, and an acknowledgment block with a signature line.
        /// </summary>
        private string CreateVoidSaleReceipt(VoidSaleByRecordNoRequest request, VoidSaleByRecordNoResponse response)
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            receipt += @"\CVOID SALE" + "\n";
            receipt += @"\LTransaction #:\R" + response.TranResponse.RecordNo + "\n";
            if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            receipt += @"\LOrder #:\R" + response.TranResponse.InvoiceNo + "\n";
            receipt += @"\LOperator:\R" + response.TranResponse.OperatorID + "\n";
            receipt += @"\LCard type:\R" + response.TranResponse.CardType + "\n";
            receipt += @"\LAccount #:\R************" + response.TranResponse.AcctNo + "\n";
            receipt += @"\LEntry:\R" + response.TranResponse.EntryMethod + "\n";
            receipt += @"\LAuth. Code:\R" + response.TranResponse.AuthCode + "\n";
            // Original Sales comes from the caller's request rather than the terminal reply, so it
            // shows whatever amount the caller passed in.
            receipt += String.Format(@"\LOriginal Sales:\R{0:c}", request.Transaction.Amount.Purchase) + "\n";
            if (response.TranResponse.Amount.Gratuity > 0)
            {
                receipt += String.Format(@"\LTips:\R{0:c}", response.TranResponse.Amount.Gratuity) + "\n";
            }
            if (response.TranResponse.Amount.CashBack > 0)
            {
                receipt += String.Format(@"\LCash back:\R{0:c}", response.TranResponse.Amount.CashBack) + "\n";
            }
            receipt += String.Format(@"\LVOIDED AMOUNT:\R{0:c}", response.TranResponse.Amount.Authorize) + "\n";
            if (String.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = String.Empty;
            }
            receipt += @"\CI ACKNOLEDGE THE VOID" + "\n";
            receipt += @"\CSALE AMOUNT ACCORDING" + "\n";
            receipt += @"\CTO CARD ISSUER AGREEMENT" + "\n";
            receipt += "\n\n";
            receipt += @"\Cx____________________" + "\n";
            receipt += @"\C" + response.TranResponse.CardHolder + "\n";
            receipt += "\n";
            receipt += "\n\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Asks the terminal to upload a signature for transaction HRefNum, with TimeOut 600. It
        /// returns the reply's ResultTxt, not signature data.
        /// </summary>
        public async Task<string> DoSignature(string HRefNum, decimal amount)
        {
            ManageRequest request = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_UPLOAD,
                Upload = (int)EnumUpload.UPLOAD_SIGNATURE,
                TimeOut = 600,
                HRefNum = HRefNum
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            string resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(request));
            JsonHelpers<ManageResponse> deserializer = new JsonHelpers<ManageResponse>();
            ManageResponse deSerializedRes = deserializer.JsonDeserializer(resultString);
            return deSerializedRes.ResultTxt;
        }

        public async Task Reset(string ipAddress, int portNumber, string authCodeOrVersion = "")
        {
            await Task.Delay(100);
        }

        /// <summary>
        /// Sends a credit return for the purchase amount, keyed by invoice number, and maps the
        /// reply. It may then print refund slips on the terminal.
        /// </summary>
        public async Task<EMVReturnResponse> Return(EMVReturnRequest request, bool isASeries)
        {
            EMVReturnResponse response = new EMVReturnResponse();
            decimal purchase = request.Transaction.Amount.Purchase;
            int recordNo = 0;
            int.TryParse(request.Transaction.RecordNo, out recordNo);

                PaymentRequest retValReq = new PaymentRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_RETURN
                };
                // The refund amount is the purchase in truncated cents, so 19.99 becomes "1999".
                // No original record reference is sent.
                retValReq.Amount = ((int)(request.Transaction.Amount.Purchase * 100)).ToString();
                retValReq.ECRRefNum = request.Transaction.InvoiceNo;
                retValReq.TenderType = (int)EnumTenderType.TENDER_TYPE_CREDIT;
                JsonHelpers<PaymentRequest> serializer = new JsonHelpers<PaymentRequest>();
                string req = serializer.JsonSerializer(retValReq);
                string resultString = await poslinkService.SendRequest("PAYMENT", req);
                await this.PostLogAsync(httpClient, resultString);
                JsonHelpers<PaymentResponse> deSerialzer = new JsonHelpers<PaymentResponse>();
                PaymentResponse deSerializedRes = deSerialzer.JsonDeserializer(resultString);
                if (deSerializedRes == null)
                {
                    return null;
                }

                // Success here is judged by ResultTxt being exactly "OK", not by the result code.
                // Any other text, including a different letter case, is reported as DECLINED.
                if (deSerializedRes.ResultTxt != "OK")
                {
                    response.CmdResponse = new CmdResponse()
                    {
                        CmdStatus = "DECLINED",
                        TextResponse = deSerializedRes.ResultTxt,
                        UserTrace = request.Transaction.UserTrace
                    };
                    return response;
                }

                // CmdStatus is the raw Message, without the uppercase and APPROVED handling used
                // by the other payment methods, so it can be empty or null.
                response.CmdResponse = new CmdResponse()
                {
                    CmdStatus = deSerializedRes.Message,
                    TextResponse = deSerializedRes.ResultTxt,
                    UserTrace = request.Transaction.UserTrace
                };
                ExtData extData = new ExtData();
                if (!String.IsNullOrEmpty(deSerializedRes.ExtData))
                {
                    extData = ParseExtData(deSerializedRes.ExtData);
                }

                response.TranResponse.AuthCode = deSerializedRes.AuthCode;
                response.TranResponse.Amount.Authorize = Math.Round(decimal.Parse(deSerializedRes.ApprovedAmount) / 100, 2, MidpointRounding.AwayFromZero);
                response.TranResponse.AcctNo = deSerializedRes.BogusAccountNum;
                response.TranResponse.CaptureStatus = deSerializedRes.Message;
                response.TranResponse.CardType = deSerializedRes.CardType;
                response.TranResponse.Date = $"{DateTime.Today:MM/dd/yyyy}";
                response.TranResponse.Time = $"{DateTime.Now:hh:mm:ss tt}";
                response.TranResponse.MerchantID = request.Transaction.MerchantID;
                response.TranResponse.TerminalID = request.Transaction.TerminalID;
                response.TranResponse.OperatorID = request.Transaction.OperatorID;
                response.TranResponse.RecordNo = deSerializedRes.RefNum;
                if (extData != null)
                {
                    response.TranResponse.Amount.CashBack = Math.Round(((decimal)extData.CashBackAmount / 100), 2, MidpointRounding.AwayFromZero);
                    response.TranResponse.Amount.Gratuity = Math.Round(((decimal)extData.TipAmount / 100), 2, MidpointRounding.AwayFromZero);
                    response.TranResponse.CardHolder = extData.PLNameOnCard;
                    response.TranResponse.ExpDate = extData.ExpDate;
                    response.TranResponse.InvoiceNo = extData.ECRRefNum;
                    switch (extData.PLEntryMode)
                    {
                        case (int)EnumEntryMode.EMV_CONTACT_READER:
                            response.TranResponse.EntryMethod = "Manual";
                            break;
                        case (int)EnumEntryMode.MAGSWIPE_READER:
                            response.TranResponse.EntryMethod = "Swipe";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACTLESS_READER:
                            response.TranResponse.EntryMethod = "Contactless";
                            break;
                        case (int)EnumEntryMode.MANUAL_KEY:
                            response.TranResponse.EntryMethod = "Scanner";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE:
                            response.TranResponse.EntryMethod = "Chip";
                            break;
                        case (int)EnumEntryMode.EMV_CONTACT_MAGSWIPE_FAILBACK:
                            response.TranResponse.EntryMethod = "Chip Fall Back Swipe";
                            break;
                    }
                }
                // isASeries prints refund slips on the terminal: a first copy, then a prompt for a
                // customer copy.
                if (isASeries)
                {
                    await this.PrintRefundReceipt(request, response);
                }
                return response;
        }

        /// <summary>
        /// Prints one refund copy, then offers a customer copy on the terminal, which prints only
        /// for ButtonNum "1". Both copies are built from the same request and response.
        /// </summary>
        private async Task PrintRefundReceipt(EMVReturnRequest request, EMVReturnResponse response)
        {
            var printMerchantReceiptReq = CreateRefundReceipt(request, response);
            var printMerchantCopyReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = printMerchantReceiptReq,
                PrintCopy = "1"
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printMerchantCopyReq));
            var manageReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_DISPLAYMESSAGE,
                Title = "Print customer copy?",
                Button1 = "OK",
                Button2 = "Cancel"
            };
            string resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(manageReq));
            JsonHelpers<ManageResponse> deSerializer = new JsonHelpers<ManageResponse>();
            ManageResponse deSerializedRes = deSerializer.JsonDeserializer(resultString);
            if (deSerializedRes.ButtonNum == "1")
            {
                printMerchantReceiptReq = CreateRefundReceipt(request, response);
                var printCustomerCopyReq = new ManageRequest()
                {
                    TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                    PrintData = printMerchantReceiptReq,
                    PrintCopy = "1"
                };
                resultString = await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printCustomerCopyReq));
            }
        }

        /// <summary>
        /// Builds the refund slip from the reply alone: transaction, card and entry details, the
        /// refund amount, acknowledgment text and a signature line.
        /// </summary>
        private string CreateRefundReceipt(EMVReturnRequest request, EMVReturnResponse response)
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            receipt += @"\CREFUND" + "\n";
            receipt += @"\LTransaction #:\R" + response.TranResponse.RecordNo + "\n";
            if (!String.IsNullOrEmpty(response.CmdResponse.CmdStatus))
            {
                receipt += @"\LStatus: " + response.CmdResponse.CmdStatus?.ToUpper() + "\n";
            }
            receipt += @"\LOrder #:\R" + response.TranResponse.InvoiceNo + "\n";
            receipt += @"\LOperator:\R" + response.TranResponse.OperatorID + "\n";
            receipt += @"\LCard type:\R" + response.TranResponse.CardType + "\n";
            receipt += @"\LAccount #:\R************" + response.TranResponse.AcctNo + "\n";
            receipt += @"\LEntry:\R" + response.TranResponse.EntryMethod + "\n";
            receipt += @"\LAuth. Code:\R" + response.TranResponse.AuthCode + "\n";
            receipt += String.Format(@"\LREFUND AMOUNT:\R{0:c}", response.TranResponse.Amount.Authorize) + "\n";
            if (String.IsNullOrEmpty(response.TranResponse.TranCode))
            {
                response.TranResponse.TranCode = String.Empty;
            }
            receipt += @"\CI ACKNOLEDGE THE REFUND" + "\n";
            receipt += @"\CAMOUNT ACCORDING" + "\n";
            receipt += @"\CTO CARD ISSUER AGREEMENT" + "\n";
            receipt += "\n\n";
            receipt += @"\Cx____________________" + "\n";
            receipt += @"\C" + response.TranResponse.CardHolder + "\n";
            receipt += "\n";
            receipt += "\n\n\n\n";
            return receipt;
        }

        public async Task TerminalFunctions(bool isGSeries)
        {
            await Task.Delay(100);
        }

        /// <summary>
        /// ExtData arrives as sibling XML elements with no root, so it is wrapped in an ExtData
        /// element before XmlSerializer reads it; "&lt;A&gt;1&lt;/A&gt;&lt;B&gt;2&lt;/B&gt;"
        /// becomes "&lt;ExtData&gt;&lt;A&gt;1&lt;/A&gt;&lt;B&gt;2&lt;/B&gt;&lt;/ExtData&gt;". Any
        /// exception returns a fresh ExtData carrying the exception message, so callers get an
        /// object with default values instead of an exception.
        /// </summary>
        private ExtData ParseExtData(string extData)
        {
            extData = "<ExtData>" + extData + "</ExtData>";
            try
            {
                XmlSerializer xmlDeSerialzer = new XmlSerializer(typeof(ExtData));
                // DTD processing is prohibited, so a fragment containing a DOCTYPE fails to parse
                // and takes the error path instead of being expanded.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                using (System.IO.StringReader reader = new System.IO.StringReader(extData))
                using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
                {
                    return (ExtData)xmlDeSerialzer.Deserialize(xmlReader);
                }
            }
            catch (Exception doNotCare)
            {
                return new ExtData() { ErrorMessage = doNotCare.Message };
            }
        }

        /// <summary>
        /// Uses the same root wrapping and error handling as ParseExtData, for the report reply's
        /// TransTotal fragment. On failure, the counts and amounts keep their defaults.
        /// </summary>
        private TransTotal ParseTransTotal(string transTotal)
        {
            transTotal = "<TransTotal>" + transTotal + "</TransTotal>";
            try
            {
                XmlSerializer xmlDeSerialzer = new XmlSerializer(typeof(TransTotal));
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                using (System.IO.StringReader reader = new System.IO.StringReader(transTotal))
                using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
                {
                    return (TransTotal)xmlDeSerialzer.Deserialize(xmlReader);
                }
            }
            catch (Exception doNotCare)
            {
                return new TransTotal() { ErrorMessage = doNotCare.Message };
            }
        }

        /// <summary>
        /// Prints a listing of payments for a date range, with an optional payment method heading.
        /// </summary>
        public async Task PrintPaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            var receipt = CreatePaymentReport(PaymentMethod, Payments, StartDate, EndDate);

            var printReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = receipt
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            await poslinkService.SendRequest("MANAGE", serializer.JsonSerializer(printReq));
        }

        private string CreatePaymentReport(string PaymentMethod, List<ReportPaymentDto> Payments, DateTime StartDate, DateTime EndDate)
        {
            string receipt = string.Empty;

            receipt += @"\C" + App.BusinessName + "\n";
            if (!String.IsNullOrEmpty(App.BusinessAddress))
            {
                receipt += @"\C" + App.BusinessAddress + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessCityState))
            {
                receipt += @"\C" + App.BusinessCityState + "\n";
            }
            if (!String.IsNullOrEmpty(App.BusinessPhone))
            {
                receipt += @"\C" + App.BusinessPhone + "\n";
            }
            receipt += @"\C\3PAYMENT REPORT" + "\n";
            if (!String.IsNullOrEmpty(PaymentMethod))
            {
                receipt += @"\C\3" + PaymentMethod.ToUpper() + "\n";
            }
            receipt += $@"\LFrom:\R{StartDate:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTo:\R{EndDate:MM/dd/yyyy}" + "\n\n";
            // Doesn't add the total value of the printed records, many reason some of them are 
            // COUPON which amount value is 0.
            // and there is no way to filter out COUPON as PaymentMethod because of the multi line printing logic
            foreach (var item in Payments)
            {
                receipt += @"\LTicket #\R" + item.InvoiceNo + "\n";
                receipt += @"\LCashier \R" + item.UserTrace + "\n";
                receipt += $@"\LAmount \R{item.Amount:c}" + "\n"; // item.Amount is Amount is overwritten to payment of each row if payment method is PAID ON CARD
                if (item.Gratuity > 0)
                {
                    receipt += $@"\LTips \R{item.Gratuity:c}" + "\n";// item.Gratuity is Amount is overwritten to payment of each row if payment method is PAID ON CARD
                }
                if (item.Cashback > 0)
                {
                    receipt += $@"\LCash back\R{item.Cashback:c}" + "\n";// item.Cashback is Amount is overwritten to payment of each row if payment method is PAID ON CARD
                }
                if (!String.IsNullOrEmpty(item.AcctNo))
                {
                    // Card numbers get a four-asterisk prefix here, unlike the twelve used on sale
                    // receipts.
                    receipt += @"\LCard #\R****" + item.AcctNo + "\n";
                }
                if (!String.IsNullOrEmpty(item.AuthCode))
                {
                    receipt += @"\LAuth code\R" + item.AuthCode + "\n";
                }
                receipt += "\n";
            }
            receipt += $@"\CPrinted: {DateTime.Now:MM/dd/yyyy hh:mm tt}";
            receipt += "\n\n\n\n";
            return receipt;
        }

        /// <summary>
        /// Prints one slip per provider, each listing only that provider's items from the order.
        /// </summary>
        public async Task PrintTechReceipt(SaleOrderDto saleOrderDto)
        {
            // Sorting by ProviderId puts equal ids next to each other, so the loop can split the
            // list into runs. Ids 3,1,3,1 become 1,1,3,3 and print two slips. OrderBy is stable,
            // so items keep their order within a provider.
            var itemsGroupedByProviderId = saleOrderDto.SaleOrderItems.OrderBy(x => x.ProviderId).ToList();
            List<SaleOrderItemDto> itemsToPrinter = new List<SaleOrderItemDto>();

            // Starts at 0, so leading items whose ProviderId is 0 join the first run directly.
            var previousItemProviderId = 0L;

            foreach (var item in itemsGroupedByProviderId)
            {

                if (item.ProviderId == previousItemProviderId)
                {
                    itemsToPrinter.Add(item);
                }
                else
                {
                    // The current run is printed before a new one starts. The count check skips
                    // the empty list at the first id change.
                    if (itemsToPrinter.Count > 0)
                    {
                        var techReceipt = CreateTechReceipt(saleOrderDto, itemsToPrinter);

                        await this.SendToPrinter(techReceipt);
                    }

                    // Clearing is safe after printing, because CreateTechReceipt has already
                    // turned the items into a string.
                    itemsToPrinter.Clear();

                    previousItemProviderId = item.ProviderId;
                    itemsToPrinter.Add(item);

                }//End else

            }//End foreach

            // The last run is never followed by an id change, so it is printed after the loop
            // ends.
            if (itemsToPrinter.Count > 0)
            {
                var techReceipt = CreateTechReceipt(saleOrderDto, itemsToPrinter);

                await this.SendToPrinter(techReceipt);
            }//end if
        }//End method

        /// <summary>
        /// Wraps text in a MANAGE print request and sends it; PrintTechReceipt uses it for each
        /// provider slip.
        /// </summary>
        private async Task SendToPrinter(string content)
        {
            var printReq = new ManageRequest()
            {
                TransType = (int)EnumTransType.TRANS_TYPE_PRINT,
                PrintData = content
            };
            JsonHelpers<ManageRequest> serializer = new JsonHelpers<ManageRequest>();
            var res = serializer.JsonSerializer(printReq);
            await poslinkService.SendRequest("MANAGE", res);
        }

        /// <summary>
        /// Builds a provider slip with the ticket number and each item's name and pre-tax subtotal,
        /// without totals or payments.
        /// </summary>
        private string CreateTechReceipt(SaleOrderDto saleOrderDto, List<SaleOrderItemDto> itemsToPrint)
        {
            string receipt = string.Empty;
            receipt += @"\C" + App.BusinessName + "\n";
            receipt += $@"\LDate:\R{DateTime.Now:MM/dd/yyyy}" + "\n";
            receipt += $@"\LTime:\R{DateTime.Now:hh:mm tt}" + "\n";
            // The ticket number falls back to LocalId alone here, without the terminal-name prefix
            // used on customer receipts.
            var ticketNumber = !String.IsNullOrEmpty(saleOrderDto.ShortOrderNumber) ? saleOrderDto.ShortOrderNumber : saleOrderDto.LocalId.ToString();
            receipt += @"\C\3TICKET #: " + ticketNumber + "\n";
            foreach (var item in itemsToPrint)
            {
                receipt += $@"\L{item.NameNotes}\R{item.SubtotalBeforeTax:c}" + "\n";
            }
            receipt += "\n";
            receipt += $@"\CPrinted {DateTime.Now:MM/dd/yyyy hh:mm tt}" + "\n";
            receipt += "\n\n\n";
            return receipt;
        }

        #region Dummy Functions used for web printer
        /// <summary>
        /// Throws NotSupportedException as soon as it is called, rather than returning a faulted
        /// task.
        /// </summary>
        public Task ShowMessage(string title, string message1, string message2, string taxLine, string totalLine)
        {
            throw new NotSupportedException();
        }

        public Task ClearMessage()
        {
            return Task.Run(() => { });
        }

        public Task Cancel()
        {
            return Task.Run(() =>
            {

            });
        }
        #endregion
        public Task PrintEndOfDayRepport(EndOfDayReportDto eodReport, DateTime StartDate, DateTime EndDate)
        {
            return Task.Delay(100);
        }

        public Task PrintGiftCardReceipt(GiftCardDto card)
        {
            return Task.Delay(100);
        }
    }
}
