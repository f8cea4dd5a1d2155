/*
 * Drives a networked card terminal over HTTP. Each public command builds a text frame of fields
 * joined by FS (subfields by US) and ended by ETX, puts STX in front and an XOR check character
 * from LRC behind, Base64-encodes the UTF-8 bytes and sends them as the query string of a GET
 * through ExecuteCommand. Most commands first send the A16 frame through ResetTerminalToIdle, then
 * parse the reply with a matching Get...Response method that splits on FS and fills a PaxResponse
 * by position. The static paxHttpClient, set by the constructor, carries every ExecuteCommand
 * call, and PostLogAsync posts notes about replies and errors to a Logs endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Polly;
using System.Net.NetworkInformation;

namespace BrineRex.Payment
{
    /// <summary>
    /// Each instance holds only its one-character delimiter strings; the connection to the terminal
    /// lives in the static paxHttpClient, so all instances send through whichever client the most
    /// recent constructor created.
    /// </summary>
    public class PaxTerminal

    {

        /// <summary>
        /// Shared by every instance and replaced each time a PaxTerminal is constructed.
        /// ExecuteCommand always sends through this client, so the terminal it reaches is fixed by
        /// the BaseAddress set in the constructor, not by the terminalIP and port passed to each
        /// command.
        /// </summary>
        public static HttpClient paxHttpClient { get; set; }


        /// <summary>
        /// Each delimiter is a one-character string built from a single byte. The builders below
        /// use STX to open a frame, ETX to close the data part, FS between fields and US between
        /// subfields inside a field; the parsers split replies on FS, US and ETX with the same
        /// strings.
        /// </summary>
        readonly string STX = Encoding.UTF8.GetString(new byte[] { 0x2 }, 0, 1);
        readonly string ETX = Encoding.UTF8.GetString(new byte[] { 0x3 }, 0, 1);
        readonly string FS = Encoding.UTF8.GetString(new byte[] { 0x1C }, 0, 1);
        readonly string US = Encoding.UTF8.GetString(new byte[] { 0x1F }, 0, 1);
        readonly string GS = Encoding.UTF8.GetString(new byte[] { 0x1D }, 0, 1);
        readonly string RS = Encoding.UTF8.GetString(new byte[] { 0x1E }, 0, 1);
        readonly string COMMA = Encoding.UTF8.GetString(new byte[] { 0x2c }, 0, 1);
        readonly string COLON = Encoding.UTF8.GetString(new byte[] { 0x3A }, 0, 1);
        /// <summary>
        /// Sent alone, without framing, by ExecuteACK.
        /// </summary>
        readonly string ACK = Encoding.UTF8.GetString(new byte[] { 0x06 }, 0, 1);
        readonly string NAK = Encoding.UTF8.GetString(new byte[] { 0x15 }, 0, 1);
        readonly string EOT = Encoding.UTF8.GetString(new byte[] { 0x04 }, 0, 1);

        /// <summary>
        /// Creates a new client for the terminal address held in App and stores it in the static
        /// property, so constructing a second PaxTerminal redirects commands sent through the first
        /// one as well.
        /// </summary>
        public PaxTerminal()
        {
            paxHttpClient = new HttpClient();
            // The base address has no path; ExecuteCommand appends only "?" and the Base64
            // request, so every request goes to the root of this host and port.
            paxHttpClient.BaseAddress = new Uri(string.Format("http://{0}:{1}", App.TerminalIpAddress, App.TerminalPort));
            // Clearing first keeps a single Accept value on the fresh client.
            paxHttpClient.DefaultRequestHeaders.Accept.Clear();
            paxHttpClient.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
        }

        /// <summary>
        /// Sends one encoded frame and returns the raw reply body. On any failure (connection
        /// error, timeout, or a non-success status, which GetStringAsync turns into an exception)
        /// it logs the error text through App.httpClient, tagged with terminalIP and port, and
        /// returns an empty string. Callers therefore see failure only as an empty reply, which
        /// each parser handles in its own way.
        /// </summary>
        public async Task<string> ExecuteCommand(string base64ReqString, string terminalIP, int port)
        {
            string responseString = string.Empty;

            try
            {

                // The relative URI "?" plus the Base64 text is resolved against the static
                // client's base address, giving a GET whose whole query string is the encoded
                // frame.
                responseString = await paxHttpClient.GetStringAsync("?" + base64ReqString);

                return responseString;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                await PostLogAsync(App.httpClient, $"{terminalIP}:{port} => {err}");
                return responseString;
            }
        }


        /// <summary>
        /// Sends the ACK character to the terminal named by the arguments, using a short-lived
        /// client created and disposed within the call instead of the shared static one. Returns
        /// the reply body, or an empty string after logging if the request fails.
        /// </summary>
        public async Task<string> ExecuteACK(string terminalIP, int port)
        {
            string responseString = string.Empty;
            using (var httpClient = new HttpClient())
            {
                // Only the ACK character is encoded: no STX, ETX or LRC are added, unlike the
                // command frames built elsewhere in this class.
                var base64ReqString = Convert.ToBase64String(Encoding.UTF8.GetBytes(ACK));

                httpClient.BaseAddress = new Uri($"http://{terminalIP}:{port}");
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                try
                {
                    responseString = await httpClient.GetStringAsync("?" + base64ReqString);

                    return responseString;
                }
                catch (Exception ex)
                {
                    var err = ex.Message;
                    await PostLogAsync(httpClient, $"{terminalIP}:{port} => {err}");
                    return responseString;
                }
            }
        }

        /// <summary>
        /// Runs a sale and builds the result from two sources: the direct reply to the sale frame
        /// and a follow-up lookup of the terminal's last transaction through
        /// CallTerminalForLastTransaction. When the reply code is "000000" and the looked-up
        /// transaction carries the same ecrRefno, the lookup's amounts, host and card data form the
        /// result; otherwise the result is a message telling the user to check the terminal. The
        /// direct reply can still supply the card holder name, or replace the whole result when the
        /// looked-up message starts with "Error". TransCategory is always overwritten at the end.
        /// </summary>
        public async Task<PaxResponse> DoCreditDebitSale(string version, decimal amount, decimal tip, string ecrRefno, string terminalIP, int port, string clerkid = null, bool isDebit = false, decimal cashback = 0)
        {
            var cmd = "T00";
            var dataString = string.Empty;

            // Puts the terminal back to idle before the sale; the reply to the reset is not
            // examined.
            await ResetTerminalToIdle(version, terminalIP, port);
            // The debit frame uses command T02 and adds cashback as a third subfield of the amount
            // field. Amounts are sent in hundredths: amount 12.34, tip 2.00 and cashback 20.00
            // become "1234" US "200" US "2000". Math.Round on decimal rounds halves to even, so
            // 12.345 gives 1234.5 and then "1234".
            if (isDebit)
            {
                cmd = "T02";
                dataString = cmd + FS
                           + version + FS
                           + "01" + FS
                           + Math.Round(amount * 100, 0).ToString() + US
                           + Math.Round(tip * 100, 0).ToString() + US
                           + Math.Round(cashback * 100, 0).ToString() + FS
                           + FS
                           + ecrRefno + FS
                           + FS
                           + ETX;
            }
            else
            {
                // The credit frame uses command T00, carries only amount and tip in the amount
                // field, and has more trailing empty fields than the debit frame before ETX.
                dataString = cmd + FS
                   + version + FS
                   + "01" + FS
                   + Math.Round(amount * 100, 0).ToString() + US
                   + Math.Round(tip * 100, 0).ToString() + FS
                   + FS
                   + ecrRefno + FS
                   + FS
                   + FS
                   + FS
                   + FS
                   + FS
                   + ETX;
            }
            // The check character is computed over the data part including ETX but excluding STX,
            // which is added only afterwards.
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);
            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);

            // Short pause after the reply before the follow-up requests to the terminal.
            await Task.Delay(100);
            string responseCode = string.Empty;
            try
            {
                // Field 0 is the status and field 3 the response code. An empty reply from a
                // failed ExecuteCommand splits into a single element, so the index throws, the
                // error is logged and responseCode stays empty, which later yields the
                // verify-on-terminal message.
                var statusCode = responseString.Split(FS.ToCharArray()).ToArray()[0];
                responseCode = responseString.Split(FS.ToCharArray()).ToArray()[3];
            }
            catch (Exception ex)
            {
                await PostLogAsync(App.httpClient, "ref:" + ecrRefno + " termResp parse error:" + ex.Message);
            }
            // The raw reply is logged with the reference number whether or not it could be parsed.
            await PostLogAsync(App.httpClient, "ref:" + ecrRefno + " termResp:" + responseString);

            PaxResponse responseObject;
            try
            {
                await Task.Delay(50);
                // The lookup decides the main result from responseCode alone; for a code of
                // "000000" it queries the terminal twice more through DoDisplayTransaction.
                responseObject = await CallTerminalForLastTransaction(responseCode, version, terminalIP, port, ecrRefno);
                try
                {
                    // The card holder from the direct reply overrides the looked-up one only when
                    // it is non-empty. Any exception while parsing or copying is swallowed so that
                    // the looked-up result is kept.
                    var response01 = GetTransactionResponse(responseString);
                    if (response01.AccountInfo != null && !string.IsNullOrEmpty(response01.AccountInfo.CardHolder))
                    {
                        responseObject.AccountInfo.CardHolder = response01.AccountInfo.CardHolder;
                    }
                }
                catch
                {
                }

                // When the looked-up message starts with "Error" (a case-sensitive prefix match),
                // the direct reply parsed by GetTransactionResponse becomes the whole result
                // instead.
                if (responseObject != null && !string.IsNullOrEmpty(responseObject.ResponseMessage) && responseObject.ResponseMessage.StartsWith("Error"))
                {
                    responseObject = GetTransactionResponse(responseString);
                }
            }
            catch (Exception)
            {
                await Task.Delay(50);
                responseObject = await CallTerminalForLastTransaction(responseCode, version, terminalIP, port, ecrRefno);
            }

            // TransCategory is set from isDebit, replacing any category parsed from field 1 of a
            // terminal reply.
            if (isDebit)
            {
                responseObject.TransCategory = "DEBIT";
            }
            else
            {
                responseObject.TransCategory = "CREDIT";
            }
            return responseObject;
        }

        /// <summary>
        /// Turns a sale's response code into a PaxResponse. For "000000" it fetches the terminal's
        /// latest transaction and copies its amounts, host, card and trace data only if that
        /// transaction's EcrRef equals ecrRefno, so an approval for a different sale is never
        /// reported as this one. An empty code and a mismatched reference both produce the
        /// verify-on-terminal message; any other code is reported as declined with the code
        /// appended, for example "Payment Declined. Error code: 000100".
        /// </summary>
        private async Task<PaxResponse> CallTerminalForLastTransaction(string responseCode, string version, string terminalIP, int port, string ecrRefno)
        {
            PaxResponse responseObject;

            if (responseCode == "000000")
            {
                // Passing 0 makes DoDisplayTransaction first ask the terminal for its latest
                // transaction number and then fetch that transaction.
                var transactionResponse2 = await this.DoDisplayTransaction(version, terminalIP, port, 0);
                if (transactionResponse2.EcrRef == ecrRefno)
                {
                    responseObject = new PaxResponse
                    {
                        ResponseCode = responseCode,
                        ResponseMessage = transactionResponse2.HostInfo.HostResponseMessage ?? "",
                    };
                    responseObject.AmountInfo.ApproveAmount = transactionResponse2.AmountInfo.ApproveAmount;
                    responseObject.AmountInfo.TipAmount = transactionResponse2.AmountInfo.TipAmount;
                    responseObject.AmountInfo.CashbackAmount = transactionResponse2.AmountInfo.CashbackAmount;
                    responseObject.HostInfo.AuthCode = transactionResponse2.HostInfo.AuthCode;
                    responseObject.HostInfo.HostRefNo = transactionResponse2.HostInfo.HostRefNo;
                    responseObject.AccountInfo.AccountNo = transactionResponse2.AccountInfo.AccountNo;
                    responseObject.AccountInfo.CardHolder = transactionResponse2.AccountInfo.CardHolder;
                    responseObject.AccountInfo.EntryMethod = transactionResponse2.AccountInfo.EntryMethod;
                    responseObject.AccountInfo.CardType = transactionResponse2.AccountInfo.CardType;
                    // The trace reference comes from the looked-up EcrRef, which was just checked
                    // to equal ecrRefno.
                    responseObject.TraceInfo.RefNo = transactionResponse2.EcrRef;
                    responseObject.TraceInfo.TransNo = transactionResponse2.TransNo;
                }
                else
                {
                    responseObject = new PaxResponse { ResponseCode = responseCode, ResponseMessage = "please use STANDALONE TERMINAL/VIEWTRANS to verify payment approval" };
                }
            }
            else if (string.IsNullOrEmpty(responseCode))
            {
                responseObject = new PaxResponse { ResponseCode = responseCode, ResponseMessage = "please use STANDALONE TERMINAL/VIEWTRANS to verify payment approval" };
            }
            else
            {
                responseObject = new PaxResponse { ResponseCode = responseCode, ResponseMessage = "Payment Declined. Error code: " + responseCode };
            }

            return responseObject;
        }


        /// <summary>
        /// Computes the frame's check character as the XOR of every character code in data. For
        /// example "AB" gives 65 XOR 66 = 3, returned as the one-character string with code 3. An
        /// empty string gives the character with code 0. Callers pass everything after STX up to
        /// and including ETX.
        /// </summary>
        private string LRC(string data)
        {
            int bcc = 0;
            foreach (char ch in data)
            {
                // The char is widened to int for the XOR; the result is cast back to a single
                // char, which stays within char range because XOR of 16-bit values never exceeds
                // 16 bits.
                bcc ^= ch;
            }
            char lrc = (char)bcc;
            return lrc.ToString();
        }

        /// <summary>
        /// Sends the A00 frame with only the version after it, without resetting to idle first, and
        /// parses the reply's version, code, message, serial number, model and OS fields.
        /// </summary>
        public async Task<PaxResponse> InitiateTerminal(string version, string terminalIP, int port)
        {

            var dataString = "A00" + FS
                              + version
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetInitiateResponse(responseString);

            return responseObject;
        }

        /// <summary>
        /// Sends the A16 frame that most other commands send first. The parsed reply is returned,
        /// but every caller in this class ignores it, so a failed reset does not stop the following
        /// command.
        /// </summary>
        public async Task<PaxResponse> ResetTerminalToIdle(string version, string terminalIP, int port)
        {
            var dataString = "A16" + FS
                              + version
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);
            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetResetToIdleResponse(responseString);

            return responseObject;
        }

        /// <summary>
        /// Sends the A26 frame and ignores any reply. The method returns void, so callers cannot
        /// await its completion or observe its result.
        /// </summary>
        public async void RebootTerminal(string version, string terminalIP, int port)
        {
            var dataString = "A26" + FS
                              + version
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            await this.ExecuteCommand(base64ReqString, terminalIP, port);
        }

        /// <summary>
        /// Sends a T00 frame with type field "00", an empty amount field and only the reference
        /// number filled in, then parses the reply as a transaction response.
        /// </summary>
        public async Task<PaxResponse> DoMenu(string version, string refno, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);

            var dataString = "T00" + FS
                              + version + FS
                              + "00" + FS
                              + FS
                              + FS
                              + refno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetTransactionResponse(responseString);

            return responseObject;
        }

        /*
          Adjusts the tip amount of an existing credit transaction, located by
          its reference number and transaction number.
        */
        public async Task<PaxResponse> DoCreditAdjust(string version, decimal tipamount, string refno, string transno, string terminalIP, int port, string clerkid = null)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);

            // Tip is sent in hundredths in the amount field, for example 3.50 as "350". The
            // reference field carries refno as its first subfield and transno as its fourth, with
            // two empty subfields between them from the three US separators.
            var dataString = "T00" + FS
                              + version + FS
                              + "06" + FS
                              + Math.Round(tipamount * 100, 0).ToString() + FS
                              + FS
                              + refno + US + US + US
                              + transno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            // The raw reply is logged with the reference number before it is parsed.
            await PostLogAsync(App.httpClient, "ref:" + refno + " termResp:" + responseString);


            return GetTransactionResponse(responseString);
        }

        /*
          Voids a credit or debit sale, located by its reference number and
          transaction number.
        */
        public async Task<PaxResponse> DoCreditDebitVoidSale(string version, string refno, string transno, string terminalIP, int port, string clerkid = null, bool isDebit = false)
        {
            // Chooses T02 for debit and T00 for credit. Both frames use type field "17" and carry
            // refno and transno in the same subfield positions as DoCreditAdjust.
            var cmd = "T00";
            string dataString = string.Empty;

            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            if (isDebit)
            {
                cmd = "T02";
                // The debit frame has two fields after the reference field and the credit frame
                // has six.
                dataString = cmd + FS
                                  + version + FS
                                  + "17" + FS
                                  + FS
                                  + FS
                                  + refno + US + US + US
                                  + transno + FS
                                  + FS
                                  + ETX;
            }
            else
            {
                dataString = cmd + FS
                  + version + FS
                  + "17" + FS
                  + FS
                  + FS
                  + refno + US + US + US
                  + transno + FS
                  + FS
                  + FS
                  + FS
                  + FS
                  + FS
                  + ETX;
            }
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            // The reply is parsed first and logged afterwards, so the log entry is written even
            // when parsing produced an error message.
            var responseObject = GetTransactionResponse(responseString);
            await PostLogAsync(App.httpClient, "ref:" + refno + " termResp:" + responseString);
            return responseObject;

        }

        /*
          CreditReturn function provides independent credit return transaction for 
          the purpose of refund.
        */
        public async Task<PaxResponse> DoCreditDebitReturn(string version, decimal amount, decimal tax, string refno, string terminalIP, int port, string clerkid = null, bool isDebit = false)
        {
            var cmd = "T00";
            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // Type field "02" with no tip: amount and tax share one field, with tax as its fifth
            // subfield. Amount 20.00 and tax 1.50 become "2000" US US US US "150", that is "2000",
            // three empty subfields, then "150".
            var dataString = cmd + FS
                              + version + FS
                              + "02" + FS
                              + Math.Round(amount * 100, 0).ToString() + US
                              + US + US + US
                              + Math.Round(tax * 100, 0).ToString()  + FS
                              + FS
                              + refno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            // The log note is the raw reply only, without the reference number.
            await PostLogAsync(App.httpClient, responseString);
            return GetTransactionResponse(responseString);
        }

        /*
          Preauth function provides the capability of preauthorization without immediate capture.
        */
        public async Task<PaxResponse> DoCreditDebitPreAuth(string version, decimal amount, string refno, string terminalIP, int port, string clerkid = null, bool isDebit = false)
        {
            var cmd = "T00";
            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // Type field "03" with a single amount subfield in hundredths and the reference number
            // in its own field.
            var dataString = cmd + FS
                              + version + FS
                              + "03" + FS
                              + Math.Round(amount * 100, 0).ToString()  + FS
                              + FS
                              + refno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            await PostLogAsync(App.httpClient, responseString);
            return GetTransactionResponse(responseString);
        }

        /*
          PostAuth function captures a preauthorized transaction. One needs to specify 
          the original preauthorized transaction to be captured.
        */
        public async Task<PaxResponse> DoCreditDebitPostAuth(string version, decimal amount, decimal tip, string refno, string transno, string terminalIP, int port, string clerkid = null, bool isDebit = false)
        {
            var cmd = "T00";
            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // Type field "04" with amount and tip subfields, and the reference field holding refno
            // and, as its fourth subfield, the transno of the transaction being captured.
            var dataString = cmd + FS
                              + version + FS
                              + "04" + FS
                              + Math.Round(amount * 100, 0).ToString() + US
                              + Math.Round(tip * 100, 0).ToString()  + FS
                              + FS
                              + refno + US + US + US
                              + transno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            await PostLogAsync(App.httpClient, responseString);
            return GetTransactionResponse(responseString);
        }


        /*
        Void function cancels a preauthorized transaction, located by its reference 
        number and transaction number.
        */
        public async Task<PaxResponse> DoCreditDebitVoidAuth(string version, string transno, string clerkid, string terminalIP, int port, string refno, bool isDebit = false)
        {
            // The parameter order differs from the other credit and debit methods here: transno
            // and clerkid come before the terminal address, and refno comes last.
            var cmd = "T00";
            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // Type field "19" with empty amount fields and the refno/transno reference field used
            // by the other follow-up transactions.
            var dataString = cmd + FS
                              + version + FS
                              + "19"+ FS
                              + FS
                              + FS
                              + refno + US + US + US
                              + transno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetTransactionResponse(responseString);
            await PostLogAsync(App.httpClient, responseString);
            return responseObject;

        }

        /*
          Verifies the transaction status with transaction type 24.
        */
        public async Task<PaxResponse> DoCreditDebitVerify(string version, string refno, string terminalIP, int port, string clerkid = null, bool isDebit = false)
        {
            var cmd = "T00";
            if (isDebit)
            {
                cmd = "T02";
            }
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // Type field "24" with only the reference number filled in. Unlike most transaction
            // commands here, the reply is not logged.
            var dataString = cmd + FS
                              + version + FS
                              + "24" + FS
                              + FS
                              + FS
                              + refno + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            return GetTransactionResponse(responseString);

        }

        /*
          This method can be used for EDC report with R00 transaction type.
          YOU MUST RESET TERMINAL TO IDLE BEFORE GETTING REPORT
        */
        public async Task<PaxResponse> DoTotalReport(string version, string terminalIP, int port)
        {
            // The reset must come first, as the comment above requires.
            await ResetTerminalToIdle(version, terminalIP, port);
            // R00 frame with "00" after the version; the reply is parsed into ReportTotal counts
            // and amounts.
            var dataString = "R00" + FS
                              + version + FS
                              + "00" + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);
            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            await PostLogAsync(App.httpClient, responseString);
            // GetTotalReportResponse uses int.Parse, so a non-numeric or empty report subfield
            // throws here and the exception reaches the caller.
            var totalReportTransaction = GetTotalReportResponse(responseString);
            return totalReportTransaction;

        }

        /// <summary>
        /// Fetches one transaction's details from the terminal. A transNo of 0 costs an extra round
        /// trip: the first R02 request leaves the transaction-number field empty, and field 5 of
        /// its reply is read as the number to fetch. The second R02 request carries that number and
        /// its reply is parsed by GetDisplayTransactionResponse. If field 5 is not numeric,
        /// int.Parse throws and the exception reaches the caller.
        /// </summary>
        public async Task<PaxDisplayTransResponse> DoDisplayTransaction(string version, string terminalIP, int port, int transNo)
        {
            var responseObject = new PaxDisplayTransResponse();
            if (transNo == 0)
            {
                var dataString2 = "R02" + FS
                                  + version + FS
                                  + "00" + FS
                                  + FS
                                  + FS
                                  + FS
                                  + FS
                                  + FS
                                  + FS
                                  + ETX;
                var lrc2 = this.LRC(dataString2);
                var request2 = STX + dataString2 + lrc2;
                var bytes2 = Encoding.UTF8.GetBytes(request2);
                string base64ReqString2 = Convert.ToBase64String(bytes2);

                string responseString2 = await this.ExecuteCommand(base64ReqString2, terminalIP, port);
                transNo = GetLastCreditTransactionNo(responseString2);
            }

            // The transaction number is the fourth field after "00"; when the lookup reply had
            // fewer than six fields, it is 0 here.
            var dataString = "R02" + FS
                              + version + FS
                              + "00" + FS
                              + FS
                              + FS
                              + FS
                              + transNo.ToString() + FS
                              + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            responseObject = GetDisplayTransactionResponse(responseString);

            // TransNo is overwritten with the number used in the request, replacing the value
            // parsed from field 13 of the reply.
            responseObject.TransNo = transNo.ToString();
            return responseObject;

        }

        /*Shows a signature prompt on the terminal and returns the softkey result.
        */
        public async Task<string> DoSignature(decimal amount, string version, string terminalIP, int port)
        {
            // Resets to idle, then sends an A56 frame whose fields hold a title, an agreement text
            // with the amount, a "DONE" label and further fixed values. Returns field 7 of the
            // reply, or an empty string when the reply is empty or shorter.
            await this.ResetTerminalToIdle(version, terminalIP, port);
            var dataString = "A56" + FS
                              + version + FS
                              + "PLEASE SIGN YOUR NAME" + FS
                              + string.Format("I AGREE TO PAY THE TOTAL AMOUNT {0:c} ACCORDING TO THE CARD ISSUER AGREEMENT ", amount) + FS
                              + "DONE" + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + "600" + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + FS
                              + "1" + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            return ParseShowTextBoxResult(responseString);

        }

        /// <summary>
        /// Sends a B00 frame after the reset, logs the raw reply, and parses host data and
        /// per-card-type counts and amounts from it.
        /// </summary>
        public async Task<PaxResponse> DoBatchClose(string version, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);
            var dataString = "B00" + FS
                              + version + FS
                              + FS
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);

            await PostLogAsync(App.httpClient, responseString);
            PaxResponse responseObject;
            // GetBatchCloseResponse uses TryParse for numbers, but an unexpected layout can still
            // throw, so any exception becomes a response whose message starts with "error - ".
            try
            {
                responseObject = this.GetBatchCloseResponse(responseString);
            }
            catch (Exception ex)
            {
                responseObject = new PaxResponse { ResponseMessage = "error - " + ex.Message };
            }

            return responseObject;

        }


        /// <summary>
        /// Sends a B02 frame carrying a timestamp built from the local clock after the version,
        /// then parses the reply like a normal batch close. The reply is parsed before it is
        /// logged.
        /// </summary>
        private async Task<PaxResponse> DoForceBatchClose(string version, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);

            var dataString =
                              "B02" + FS
                              + version + FS
                              + string.Format("{0:yyyyMMddhhmmss}", DateTime.Now) + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetBatchCloseResponse(responseString);
            await PostLogAsync(App.httpClient, responseString);
            return responseObject;

        }

        /// <summary>
        /// Sends an A06 frame with the title, "YES" and "NO" labels, two empty fields and the
        /// timeout. GetDialogBoxResponse copies field 5 of the reply into EntryBoxValue only when
        /// the response code is "000000".
        /// </summary>
        public async Task<PaxResponse> DoDialogBox(string version, string title, int timeout, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);
            var dataString = "A06" + FS
                              + version + FS
                              + title + FS
                              + "YES" + FS
                              + "NO" + FS
                              + FS
                              + FS
                              + timeout.ToString() + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);


            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetDialogBoxResponse(responseString);
            return responseObject;

        }

        /// <summary>
        /// Sends an A36 frame carrying the input type, length limits, default value and timeout,
        /// then returns the parsed reply with the entered text in EntryBoxValue.
        /// </summary>
        public async Task<PaxResponse> DoEntryBox(string version, string title, int inputType, int minLength, int maxLength, int defaultValue, int timeout, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);
            // The field after the version is sent empty; the title argument is not placed in the
            // frame.
            var dataString = "A36" + FS
                              + version + FS
                              + FS
                              + inputType.ToString() + FS
                              + minLength.ToString() + FS
                              + maxLength.ToString() + FS
                              + defaultValue.ToString() + FS
                              + timeout.ToString() + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);


            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetEntryBoxResponse(responseString);
            return responseObject;

        }

        /// <summary>
        /// Sends an A60 frame with the copy count and the print data as-is, and parses only
        /// version, code and message from the reply.
        /// </summary>
        public async Task<PaxResponse> Printer(string version, int printCopy, string printData, string terminalIP, int port)
        {
            await this.ResetTerminalToIdle(version, terminalIP, port);
            var dataString = "A60" + FS
                              + version + FS
                              + printCopy.ToString() + FS
                              + printData + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);


            string responseString = await this.ExecuteCommand(base64ReqString, terminalIP, port);
            var responseObject = GetPrinterResponse(responseString);
            return responseObject;

        }
        #region PRIVATE METHODS

        #region RESPONSE PARSING
        /// <summary>
        /// Fills the version, code, message, serial number, model and OS from fields 2 to 6 and 11
        /// of the FS-split reply. Any exception during parsing is swallowed, leaving whatever
        /// fields were already set. An empty reply returns an empty PaxResponse.
        /// </summary>
        private PaxResponse GetInitiateResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (!string.IsNullOrEmpty(responseString))
            {
                try
                {
                    var response = responseString.Split(FS.ToCharArray()).ToArray();
                    if (response.Length > 2)
                    {
                        responseObject.Version = response[2];
                    }
                    if (response.Length > 3)
                    {
                        responseObject.ResponseCode = response[3];
                    }
                    if (response.Length > 4)
                    {
                        responseObject.ResponseMessage = response[4];
                    }
                    if (response.Length > 5)
                    {
                        responseObject.SerialNo = response[5];
                    }
                    if (response.Length > 6)
                    {
                        responseObject.Model = response[6];
                    }
                    if (response.Count() > 11)
                    {
                        responseObject.OS = response[11];
                    }
                }
                catch
                {

                }
                // The exact text "No network connection" has no FS, so no field was set above; it
                // is copied into ResponseMessage instead.
                if (responseString == "No network connection")
                {
                    responseObject.ResponseMessage = responseString;
                }
            }
            return responseObject;
        }
        /// <summary>
        /// Returns the eighth FS field of the part before the first ETX, or an empty string when
        /// the reply is empty or has fewer than eight fields.
        /// </summary>
        private string ParseShowTextBoxResult(string responseString)
        {
            string softkeyResult = string.Empty;
            if (!string.IsNullOrEmpty(responseString))
            {
                // Splitting on ETX first keeps the check character that follows ETX out of the
                // last field.
                var main = responseString.Split(ETX.ToCharArray()).ToArray();
                if (main != null && main.Length > 0)
                {
                    var response = main[0].Split(FS.ToCharArray()).ToArray();
                    if (response != null && response.Length > 7)
                    {
                        softkeyResult = response[7];
                    }
                }
            }
            return softkeyResult;
        }
        /// <summary>
        /// Reads version, code and message from fields 2 to 4. Shorter or empty replies leave the
        /// missing properties unset rather than failing.
        /// </summary>
        private PaxResponse GetResetToIdleResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (!string.IsNullOrEmpty(responseString))
            {
                var main = responseString.Split(FS.ToCharArray()).ToArray();
                if (main != null && main.Length > 0)
                {
                    if (main.Length > 2)
                    {
                        responseObject.Version = main[2];
                    }
                    if (main.Length > 3)
                    {
                        responseObject.ResponseCode = main[3];
                    }
                    if (main.Length > 4)
                    {
                        responseObject.ResponseMessage = main[4];
                    }
                }
            }
            return responseObject;
        }
        /// <summary>
        /// Reads version, code and message, then takes the entered text from field 5 of the part
        /// before ETX.
        /// </summary>
        private PaxResponse GetEntryBoxResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                return responseObject;
            }
            var main = responseString.Split(ETX.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {
                var response = main[0].Split(FS.ToCharArray()).ToArray();
                if (response != null && response.Length > 0)
                {
                    if (response.Length > 2)
                    {
                        responseObject.Version = response[2];
                    }
                    if (response.Length > 3)
                    {
                        responseObject.ResponseCode = response[3];
                    }
                    if (response.Length > 4)
                    {
                        responseObject.ResponseMessage = response[4];
                    }
                    // An "ABORTED" message forces the value "0" even if a fifth field was present.
                    if (responseObject.ResponseMessage == "ABORTED")
                    {
                        responseObject.EntryBoxValue = "0";
                    }
                    else if (response.Length > 5)
                    {
                        responseObject.EntryBoxValue = response[5];
                    }
                }
            }
            return responseObject;
        }
        /// <summary>
        /// Same positional layout as the reset parser, but restricted to the text before ETX.
        /// </summary>
        private PaxResponse GetPrinterResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                return responseObject;
            }
            var main = responseString.Split(ETX.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {
                var response = main[0].Split(FS.ToCharArray()).ToArray();
                if (response != null && response.Length > 0)
                {
                    if (response.Length > 2)
                    {
                        responseObject.Version = response[2];
                    }
                    if (response.Length > 3)
                    {
                        responseObject.ResponseCode = response[3];
                    }
                    if (response.Length > 4)
                    {
                        responseObject.ResponseMessage = response[4];
                    }
                }
            }
            return responseObject;
        }

        /// <summary>
        /// Unlike the entry box parser, EntryBoxValue is set only for response code "000000", so a
        /// cancelled or failed dialog leaves it unset.
        /// </summary>
        private PaxResponse GetDialogBoxResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                return responseObject;
            }
            var main = responseString.Split(ETX.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {
                var response = main[0].Split(FS.ToCharArray()).ToArray();
                if (response != null && response.Length > 0)
                {
                    if (response.Length > 2)
                    {
                        responseObject.Version = response[2];
                    }
                    if (response.Length > 3)
                    {
                        responseObject.ResponseCode = response[3];
                    }
                    if (response.Length > 4)
                    {
                        responseObject.ResponseMessage = response[4];
                    }
                    if (response.Length > 5 && responseObject.ResponseCode == "000000")
                    {
                        responseObject.EntryBoxValue = response[5];
                    }
                }
            }
            return responseObject;
        }

        /// <summary>
        /// Parses a transaction reply by position after splitting on FS. Fields 0 to 4 are status,
        /// category, version, code and message; field 5 holds host data, 6 the transaction type, 7
        /// amounts, 8 account data, 9 trace data and 13 additional information, each split on US.
        /// Fields 10 to 12 are not read. It never throws: an empty reply and any parsing exception
        /// both produce a ResponseMessage starting with "error - ".
        /// </summary>
        private PaxResponse GetTransactionResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                responseObject.ResponseMessage = "error - terminal returns null";
                return responseObject;
            }

            try
            {
                var main = responseString.Split(FS.ToCharArray()).ToArray();
                if (main != null && main.Length > 0)
                {
                    // Split always returns at least one element, so field 0 is present even for a
                    // reply without FS.
                    responseObject.Status = main[0];
                    if (main.Length > 1)
                    {
                        responseObject.TransCategory = main[1];
                    }
                    if (main.Length > 2)
                    {
                        responseObject.Version = main[2];
                    }
                    if (main.Length > 3)
                    {
                        responseObject.ResponseCode = main[3];
                    }
                    if (main.Length > 4)
                    {
                        responseObject.ResponseMessage = main[4];
                    }
                    if (main.Length > 5)
                    {
                        // Subfields of the host field in order: response code, response message,
                        // auth code, host reference, trace number, batch number.
                        var response = main[5].Split(US.ToCharArray()).ToArray();
                        if (response != null && response.Length > 0)
                        {
                            responseObject.HostInfo.HostResponseCode = response[0];
                            if (response.Length > 1)
                            {
                                responseObject.HostInfo.HostResponseMessage = response[1];
                            }
                            if (response.Length > 2)
                            {
                                responseObject.HostInfo.AuthCode = response[2];
                            }
                            if (response.Length > 3)
                            {
                                responseObject.HostInfo.HostRefNo = response[3];
                            }
                            if (response.Length > 4)
                            {
                                responseObject.HostInfo.TraceNo = response[4];
                            }
                            if (response.Length > 5)
                            {
                                responseObject.HostInfo.BatchNo = response[5];
                            }
                        }
                    }
                    if (main.Length > 6)
                    {
                        responseObject.TransType = main[6];
                    }
                    if (main.Length > 7)
                    {
                        // Each amount starts at 0 and keeps 0 when its subfield is missing or not
                        // an integer, because TryParse writes 0 on failure. The values are stored
                        // as the integers the terminal sent, with no division by 100.
                        var approveAmount = 0;
                        var dueAmount = 0;
                        var tipAmount = 0;
                        var cashBackAmount = 0;
                        var merchantFee = 0;
                        var taxAmount = 0;
                        var balance1 = 0;
                        var balance2 = 0;
                        var response = main[7].Split(US.ToCharArray()).ToArray();
                        if (response != null && response.Length > 0)
                        {
                            int.TryParse(response[0], out approveAmount);
                            if (response.Length > 1)
                            {
                                int.TryParse(response[1], out dueAmount);
                            }
                            if (response.Length > 2)
                            {
                                int.TryParse(response[2], out tipAmount);
                            }
                            if (response.Length > 3)
                            {
                                int.TryParse(response[3], out cashBackAmount);
                            }
                            if (response.Length > 4)
                            {
                                int.TryParse(response[4], out merchantFee);
                            }
                            if (response.Length > 5)
                            {
                                int.TryParse(response[5], out taxAmount);
                            }
                            if (response.Length > 6)
                            {
                                int.TryParse(response[6], out balance1);
                            }
                            if (response.Length > 7)
                            {
                                int.TryParse(response[7], out balance2);
                            }
                        }
                        responseObject.AmountInfo.ApproveAmount = approveAmount;
                        responseObject.AmountInfo.DueAmount = dueAmount;
                        responseObject.AmountInfo.TipAmount = tipAmount;
                        responseObject.AmountInfo.CashbackAmount = cashBackAmount;
                        responseObject.AmountInfo.MerchantFee = merchantFee;
                        responseObject.AmountInfo.TaxAmount = taxAmount;
                        responseObject.AmountInfo.Balance1 = balance1;
                        responseObject.AmountInfo.Balance2 = balance2;
                    }
                    if (main.Length > 8)
                    {
                        // The first subfield is the account number; subfield 1 is the entry method
                        // code, 2 the expiry date, 6 the card type code, 7 the card holder and 10
                        // the card-present flag.
                        var response = main[8].Split(US.ToCharArray()).ToArray();
                        if (response != null && response.Length > 0)
                        {
                            responseObject.AccountInfo.AccountNo = response[0];
                            if (response.Length > 1)
                            {
                                // Single-digit entry codes map to readable names; any other code,
                                // including an empty subfield, becomes "Unknown".
                                switch (response[1])
                                {
                                    case "0":
                                        responseObject.AccountInfo.EntryMethod = "Manual";
                                        break;
                                    case "1":
                                        responseObject.AccountInfo.EntryMethod = "Swipe";
                                        break;
                                    case "2":
                                        responseObject.AccountInfo.EntryMethod = "Contactless";
                                        break;
                                    case "3":
                                        responseObject.AccountInfo.EntryMethod = "Sanner";
                                        break;
                                    case "4":
                                        responseObject.AccountInfo.EntryMethod = "Chip";
                                        break;
                                    case "5":
                                        responseObject.AccountInfo.EntryMethod = "Chip Fallback Swipe";
                                        break;
                                    default:
                                        responseObject.AccountInfo.EntryMethod = "Unknown";
                                        break;

                                }
                            }
                            if (response.Length > 2)
                            {
                                responseObject.AccountInfo.ExpireDate = response[2];
                            }

                            // Card types use two-digit codes from "01" to "18". A single-digit "1"
                            // does not match "01" and falls through to "Other".
                            if (response.Length > 6)
                            {
                                switch (response[6])
                                {
                                    case "01":
                                        responseObject.AccountInfo.CardType = "VISA";
                                        break;
                                    case "02":
                                        responseObject.AccountInfo.CardType = "MASTERCARD";
                                        break;
                                    case "03":
                                        responseObject.AccountInfo.CardType = "AMEX";
                                        break;
                                    case "04":
                                        responseObject.AccountInfo.CardType = "DISCOVER";
                                        break;
                                    case "05":
                                        responseObject.AccountInfo.CardType = "DINER CLUB";
                                        break;
                                    case "06":
                                        responseObject.AccountInfo.CardType = "enRoute";
                                        break;
                                    case "07":
                                        responseObject.AccountInfo.CardType = "JCB";
                                        break;
                                    case "08":
                                        responseObject.AccountInfo.CardType = "RevolutionCard";
                                        break;
                                    case "09":
                                        responseObject.AccountInfo.CardType = "VisaFleet";
                                        break;
                                    case "10":
                                        responseObject.AccountInfo.CardType = "MasterCardFleet";
                                        break;
                                    case "11":
                                        responseObject.AccountInfo.CardType = "FleetOne";
                                        break;
                                    case "12":
                                        responseObject.AccountInfo.CardType = "Fleetwide";
                                        break;
                                    case "13":
                                        responseObject.AccountInfo.CardType = "Fuelman";
                                        break;
                                    case "14":
                                        responseObject.AccountInfo.CardType = "Gascard";
                                        break;
                                    case "15":
                                        responseObject.AccountInfo.CardType = "Voyager";
                                        break;
                                    case "16":
                                        responseObject.AccountInfo.CardType = "WrightExpress";
                                        break;
                                    case "17":
                                        responseObject.AccountInfo.CardType = "Interac";
                                        break;
                                    case "18":
                                        responseObject.AccountInfo.CardType = "China union pay";
                                        break;
                                    default:
                                        responseObject.AccountInfo.CardType = "Other";
                                        break;
                                }
                            }

                            if (response.Length > 7)
                            {
                                responseObject.AccountInfo.CardHolder = response[7];
                            }
                            if (response.Length > 10)
                            {
                                // Only the exact value "0" means card present; any other value,
                                // including an empty subfield, gives "CNP".
                                if (response[10] == "0")
                                {
                                    responseObject.AccountInfo.CardPresent = "CP";
                                }
                                else
                                {
                                    responseObject.AccountInfo.CardPresent = "CNP";
                                }
                            }
                        }
                    }
                    if (main.Length > 9)
                    {
                        var response = main[9].Split(US.ToCharArray()).ToArray();
                        if (response != null && response.Length > 0)
                        {
                            // Trace subfields in order: transaction number, reference number,
                            // timestamp.
                            responseObject.TraceInfo.TransNo = response[0];
                            if (response.Length > 1)
                            {
                                responseObject.TraceInfo.RefNo = response[1];
                            }
                            if (response.Length > 2)
                            {
                                responseObject.TraceInfo.TimeStamp = response[2];
                            }
                        }
                    }
                    if (main.Length > 13)
                    {
                        var response = main[13].Split(US.ToCharArray()).ToArray();
                        if (response != null && response.Length > 0)
                        {
                            // Every subfield is followed by a newline, so "A" US "B" becomes
                            // "A\nB\n", with a trailing newline.
                            responseObject.AdditionalInfo = string.Empty;
                            for (int i = 0; i < response.Length; i++)
                            {
                                responseObject.AdditionalInfo += response[i] + "\n";
                            }
                        }
                    }

                }
                else
                {
                    responseObject.ResponseMessage = "error - terminal return invalid format";
                }

                return responseObject;
            }
            catch (Exception ex)
            {
                responseObject.ResponseMessage = "error - unable to parse the response - " + ex.Message;
                return responseObject;
            }
        }

        /// <summary>
        /// Reads status, version, code, message and EDC type from fields 0 and 2 to 5, then report
        /// totals from field 6. Field 6 is split on '&amp;' into a credit group and an optional
        /// debit group, and each group is split on '=' into alternating counts and amounts. Nothing
        /// here catches exceptions, so bad numbers propagate to DoTotalReport's caller.
        /// </summary>
        private PaxResponse GetTotalReportResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                return responseObject;
            }

            var main = responseString.Split(FS.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {
                responseObject.Status = main[0];
                if (main.Length > 2)
                {
                    responseObject.Version = main[2];
                }
                if (main.Length > 3)
                {
                    responseObject.ResponseCode = main[3];
                }
                if (main.Length > 4)
                {
                    responseObject.ResponseMessage = main[4];
                }
                if (main.Length > 5)
                {
                    responseObject.EDCType = main[5];
                }
                // When there is no field 6, ReportTotal is not set at all.
                var response = main.Length > 6 ? main[6].Split('&').ToArray() : null;
                if (response != null && response.Length > 0)
                {
                    var reportTotal = new ReportTotal();
                    var creditResponse = response[0].Split('=').ToArray();
                    if (creditResponse != null && creditResponse.Length > 0)
                    {
                        // int.Parse throws on an empty or non-numeric value, so a field 6 that is
                        // present but empty fails here. A group "3=1500" gives a count of 3 and an
                        // amount of 1500.
                        reportTotal.CreditSaleCount = int.Parse(creditResponse[0]);
                        if (creditResponse.Length > 1)
                        {
                            reportTotal.CreditSaleAmount = int.Parse(creditResponse[1]);
                        }
                        if (creditResponse.Length > 2)
                        {
                            reportTotal.CreditForcedCount = int.Parse(creditResponse[2]);
                        }
                        if (creditResponse.Length > 3)
                        {
                            reportTotal.CreditForcedAmount = int.Parse(creditResponse[3]);
                        }
                        if (creditResponse.Length > 4)
                        {
                            reportTotal.CreditReturnCount = int.Parse(creditResponse[4]);
                        }
                        if (creditResponse.Length > 5)
                        {
                            reportTotal.CreditReturnAmount = int.Parse(creditResponse[5]);
                        }
                        if (creditResponse.Length > 6)
                        {
                            reportTotal.CreditPreAuthCount = int.Parse(creditResponse[6]);
                        }
                        if (creditResponse.Length > 7)
                        {
                            reportTotal.CreditPreAuthAmount = int.Parse(creditResponse[7]);
                        }
                        if (creditResponse.Length > 8)
                        {
                            reportTotal.CreditPostAuthCount = int.Parse(creditResponse[8]);
                        }
                        if (creditResponse.Length > 9)
                        {
                            reportTotal.CreditPostAuthAmount = int.Parse(creditResponse[9]);
                        }
                    }

                    // The debit group is optional; without an '&' only credit totals are filled.
                    var debitResponse = response.Length > 1 ? response[1].Split('=').ToArray() : null;
                    if (debitResponse != null && debitResponse.Length > 0)
                    {
                        reportTotal.DebitSaleCount = int.Parse(debitResponse[0]);
                        if (debitResponse.Length > 1)
                        {
                            reportTotal.DebitSaleAmount = int.Parse(debitResponse[1]);
                        }
                        if (debitResponse.Length > 2)
                        {
                            reportTotal.DebitReturnCount = int.Parse(debitResponse[2]);
                        }
                        if (debitResponse.Length > 3)
                        {
                            reportTotal.DebitReturnAmount = int.Parse(debitResponse[3]);
                        }
                    }

                    responseObject.ReportTotal = reportTotal;
                }

            }
            return responseObject;

        }


        /// <summary>
        /// Returns the integer in field 5 of an R02 reply, or 0 when the reply is empty or has six
        /// fields or fewer. int.Parse throws if that field is present but not an integer, for
        /// example when it is empty.
        /// </summary>
        private int GetLastCreditTransactionNo(string responseString)
        {
            int transNo = 0;
            if (string.IsNullOrEmpty(responseString))
            {
                return transNo;
            }
            var main = responseString.Split(FS.ToCharArray()).ToArray();
            if (main != null && main.Length > 5)
            {
                transNo = int.Parse(main[5]);
            }
            return transNo;
        }


        /// <summary>
        /// Parses an R02 transaction detail reply, whose layout differs from
        /// GetTransactionResponse: host data comes from field 7, EDC type from 8, amounts from 11,
        /// account data from 12 and trace data from 13. Only some subfields are read, and an empty
        /// reply returns an empty object.
        /// </summary>
        private PaxDisplayTransResponse GetDisplayTransactionResponse(string responseString)
        {
            var responseObject = new PaxDisplayTransResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                return responseObject;
            }
            var main = responseString.Split(FS.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {

                if (main.Length > 8)
                {
                    responseObject.EDCType = main[8];
                }
                if (main.Length > 7)
                {
                    var response = main[7].Split(US.ToCharArray()).ToArray();
                    if (response != null && response.Length > 0)
                    {
                        // Subfield 0 of the host field is skipped; only the message and auth code
                        // are copied.
                        if (response.Length > 1)
                        {
                            responseObject.HostInfo.HostResponseMessage = response[1];
                        }
                        if (response.Length > 2)
                        {
                            responseObject.HostInfo.AuthCode = response[2];
                        }
                    }
                }
                if (main.Length > 11)
                {
                    var response = main[11].Split(US.ToCharArray()).ToArray();
                    if (response != null && response.Length > 0)
                    {
                        // Amounts here are decimals; a missing or unparsable approve amount
                        // becomes 0. Tip and cashback are assigned only when their subfields are
                        // non-empty, so otherwise they keep whatever default the response object
                        // has.
                        var approveAmount = 0m;
                        decimal.TryParse(response[0], out approveAmount);
                        responseObject.AmountInfo.ApproveAmount = approveAmount;

                        if (response.Length > 2 && !string.IsNullOrEmpty(response[2]))
                        {
                            var tipAmount = 0m;
                            decimal.TryParse(response[2], out tipAmount);
                            responseObject.AmountInfo.TipAmount = tipAmount;
                        }
                        if (response.Length > 3 && !string.IsNullOrEmpty(response[3]))
                        {
                            var cashBackAmount = 0m;
                            decimal.TryParse(response[3], out cashBackAmount);
                            responseObject.AmountInfo.CashbackAmount = cashBackAmount;
                        }



                    }
                }
                if (main.Length > 12)
                {
                    // Account subfields follow the same positions and code tables as in
                    // GetTransactionResponse, except that expiry date and card-present flag are
                    // not read.
                    var response = main[12].Split(US.ToCharArray()).ToArray();
                    if (response != null && response.Length > 0)
                    {
                        responseObject.AccountInfo.AccountNo = response[0];
                        if (response.Length > 1)
                        {
                            switch (response[1])
                            {
                                case "0":
                                    responseObject.AccountInfo.EntryMethod = "Manual";
                                    break;
                                case "1":
                                    responseObject.AccountInfo.EntryMethod = "Swipe";
                                    break;
                                case "2":
                                    responseObject.AccountInfo.EntryMethod = "Contactless";
                                    break;
                                case "3":
                                    responseObject.AccountInfo.EntryMethod = "Sanner";
                                    break;
                                case "4":
                                    responseObject.AccountInfo.EntryMethod = "Chip";
                                    break;
                                case "5":
                                    responseObject.AccountInfo.EntryMethod = "Chip Fallback Swipe";
                                    break;
                                default:
                                    responseObject.AccountInfo.EntryMethod = "Unknown";
                                    break;

                            }
                        }
                        if (response.Length > 6)
                        {
                            switch (response[6])
                            {
                                case "01":
                                    responseObject.AccountInfo.CardType = "VISA";
                                    break;
                                case "02":
                                    responseObject.AccountInfo.CardType = "MASTERCARD";
                                    break;
                                case "03":
                                    responseObject.AccountInfo.CardType = "AMEX";
                                    break;
                                case "04":
                                    responseObject.AccountInfo.CardType = "DISCOVER";
                                    break;
                                case "05":
                                    responseObject.AccountInfo.CardType = "DINER CLUB";
                                    break;
                                case "06":
                                    responseObject.AccountInfo.CardType = "enRoute";
                                    break;
                                case "07":
                                    responseObject.AccountInfo.CardType = "JCB";
                                    break;
                                case "08":
                                    responseObject.AccountInfo.CardType = "RevolutionCard";
                                    break;
                                case "09":
                                    responseObject.AccountInfo.CardType = "VisaFleet";
                                    break;
                                case "10":
                                    responseObject.AccountInfo.CardType = "MasterCardFleet";
                                    break;
                                case "11":
                                    responseObject.AccountInfo.CardType = "FleetOne";
                                    break;
                                case "12":
                                    responseObject.AccountInfo.CardType = "Fleetwide";
                                    break;
                                case "13":
                                    responseObject.AccountInfo.CardType = "Fuelman";
                                    break;
                                case "14":
                                    responseObject.AccountInfo.CardType = "Gascard";
                                    break;
                                case "15":
                                    responseObject.AccountInfo.CardType = "Voyager";
                                    break;
                                case "16":
                                    responseObject.AccountInfo.CardType = "WrightExpress";
                                    break;
                                case "17":
                                    responseObject.AccountInfo.CardType = "Interac";
                                    break;
                                case "18":
                                    responseObject.AccountInfo.CardType = "China union pay";
                                    break;
                                default:
                                    responseObject.AccountInfo.CardType = "Other";
                                    break;
                            }
                        }
                        if (response.Length > 7)
                        {
                            responseObject.AccountInfo.CardHolder = response[7];
                        }
                    }
                }

                if (main.Length > 13)
                {
                    var response = main[13].Split(US.ToCharArray()).ToArray();
                    if (response != null && response.Length > 0)
                    {
                        // EcrRef from subfield 1 is what CallTerminalForLastTransaction compares
                        // with the sale's reference number. TransNo set here is later overwritten
                        // by DoDisplayTransaction.
                        responseObject.TransNo = response[0];
                        if (response.Length > 1)
                        {
                            responseObject.EcrRef = response[1];
                        }
                        if (response.Length > 2)
                        {
                            responseObject.TraceInfo.TimeStamp = response[2];
                        }
                    }
                }

            }
            return responseObject;

        }

        /// <summary>
        /// Parses a batch close reply: status, version, code and message from fields 0 and 2 to 4,
        /// host data from field 5, counts per card type from field 6 and amounts from field 7.
        /// Fields 6 and 7 split on '=' in the order credit, debit, EBT, gift, loyalty, check, and
        /// unparsable values become 0. A BatchCloseReport is attached even when fields 6 and 7 are
        /// absent, leaving its values at their defaults.
        /// </summary>
        private PaxResponse GetBatchCloseResponse(string responseString)
        {
            var responseObject = new PaxResponse();
            if (string.IsNullOrEmpty(responseString))
            {
                // An empty reply returns a distinct object with a fixed status and message instead
                // of the one created above.
                return new PaxResponse { Status = "Invalid response", ResponseMessage = "Terminal returns null" };
            }
            var main = responseString.Split(FS.ToCharArray()).ToArray();
            if (main != null && main.Length > 0)
            {
                responseObject.Status = main[0];
                if (main.Length > 2)
                {
                    responseObject.Version = main[2];
                }
                if (main.Length > 3)
                {
                    responseObject.ResponseCode = main[3];
                }
                if (main.Length > 4)
                {
                    responseObject.ResponseMessage = main[4];
                }

                if (main.Count() > 5)
                {
                    var response = main[5].Split(US.ToCharArray()).ToArray();
                    if (response != null && response.Length > 0)
                    {
                        responseObject.HostInfo.HostResponseCode = response[0];
                        if (response.Length > 1)
                        {
                            responseObject.HostInfo.HostResponseMessage = response[1];
                        }
                        if (response.Length > 2)
                        {
                            responseObject.HostInfo.AuthCode = response[2];
                        }
                        if (response.Length > 3)
                        {
                            responseObject.HostInfo.HostRefNo = response[3];
                        }
                        if (response.Length > 4)
                        {
                            responseObject.HostInfo.TraceNo = response[4];
                        }
                        if (response.Length > 5)
                        {
                            responseObject.HostInfo.BatchNo = response[5];
                        }
                    }
                }

                var batchCloseReport = new BatchCloseReport();
                if (main.Length > 6)
                {
                    // A field "5=2=0=0=0=0" gives 5 credit and 2 debit batch items, with the
                    // remaining counts 0.
                    var reportCount = main[6].Split('=').ToArray();
                    if (reportCount != null && reportCount.Length > 0)
                    {
                        var credit = 0;
                        int.TryParse(reportCount[0], out credit);
                        batchCloseReport.CreditCount = credit;

                        if (reportCount.Length > 1)
                        {
                            var debit = 0;
                            int.TryParse(reportCount[1], out debit);
                            batchCloseReport.DebitCount = debit;
                        }
                        if (reportCount.Length > 2)
                        {
                            var EBT = 0;
                            int.TryParse(reportCount[2], out EBT);
                            batchCloseReport.EBTCount = EBT;
                        }
                        if (reportCount.Length > 3)
                        {
                            var gift = 0;
                            int.TryParse(reportCount[3], out gift);
                            batchCloseReport.GiftCount = gift;
                        }
                        if (reportCount.Length > 4)
                        {
                            var loyalty = 0;
                            int.TryParse(reportCount[4], out loyalty);
                            batchCloseReport.LoyaltyCount = loyalty;
                        }
                        if (reportCount.Length > 5)
                        {
                            var check = 0;
                            int.TryParse(reportCount[5], out check);
                            batchCloseReport.CheckCount = check;
                        }

                    }
                }

                if (main.Length > 7)
                {
                    // Amounts use the same '=' order as the counts and are kept as the integers
                    // sent by the terminal.
                    var amountCount = main[7].Split('=').ToArray();
                    if (amountCount != null && amountCount.Length > 0)
                    {
                        var credit = 0;
                        int.TryParse(amountCount[0], out credit);
                        batchCloseReport.CreditAmount = credit;
                        if (amountCount.Length > 1)
                        {
                            var debit = 0;
                            int.TryParse(amountCount[1], out debit);
                            batchCloseReport.DebitAmount = debit;
                        }
                        if (amountCount.Length > 2)
                        {
                            var EBT = 0;
                            int.TryParse(amountCount[2], out EBT);
                            batchCloseReport.EBTAmount = EBT;
                        }
                        if (amountCount.Length > 3)
                        {
                            var gift = 0;
                            int.TryParse(amountCount[3], out gift);
                            batchCloseReport.GiftAmount = gift;
                        }
                        if (amountCount.Length > 4)
                        {
                            var loyalty = 0;
                            int.TryParse(amountCount[4], out loyalty);
                            batchCloseReport.LoyaltyAmount = loyalty;
                        }
                        if (amountCount.Length > 5)
                        {
                            var check = 0;
                            int.TryParse(amountCount[5], out check);
                            batchCloseReport.CheckAmount = check;
                        }
                    }
                }

                responseObject.BatchCloseReport = batchCloseReport;

                return responseObject;
            }


            return responseObject;


        }


        #endregion
        /// <summary>
        /// Posts one log entry, with the local time, the cash register user name and the note, as
        /// indented JSON to the relative path "Logs" on the given client. It changes that client's
        /// default headers first: a JSON Accept header, Basic authorization built from App.Token,
        /// and a "device" header from App.DeviceId. Every exception, including a final failed
        /// retry, is swallowed, so logging never interrupts a terminal command.
        /// </summary>
        public async Task PostLogAsync(HttpClient httpClient, string notes)
        {
            try
            {
                var endpointLog = new UserLogDto
                {
                    Time = DateTime.Now,
                    CashRegisterName = App.TerminalUser.UserName,
                    Notes = notes
                };
                var serializedLog = JsonConvert.SerializeObject(endpointLog, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
                });

                var content = new StringContent(serializedLog, Encoding.UTF8, "application/json");
                // These header changes persist on the passed client and affect any later request
                // sent through it.
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", App.Token);
                // Removing before adding keeps a single "device" header value when the same client
                // is used for many log posts.
                httpClient.DefaultRequestHeaders.Remove("device");
                httpClient.DefaultRequestHeaders.Add("device", App.DeviceId);

                // Only HttpRequestException triggers a retry: three retries, two seconds apart, so
                // up to four attempts. A reply with an error status code does not throw from
                // PostAsync and is therefore not retried.
                var logPoicy = Policy
                                              .Handle<HttpRequestException>()
                                              .WaitAndRetryAsync(3, retryCount => TimeSpan.FromSeconds(2));

                // The returned HttpResponseMessage is not examined, so a rejected log entry is
                // indistinguishable from an accepted one.
                await logPoicy.ExecuteAsync(async () =>
                {
                    return await httpClient.PostAsync("Logs", content);
                });

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends the A12 frame without resetting to idle first and ignores the reply.
        /// </summary>
        public async Task DoClearMessage(string version, string terminalIP, int port)
        {

            var dataString = "A12" + FS
                              + version
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);

            await this.ExecuteCommand(base64ReqString, terminalIP, port);
        }
        /// <summary>
        /// Sends the A14 frame directly, without the reset used before most commands, and ignores
        /// the reply.
        /// </summary>
        public async Task DoCancel(string version, string terminalIP, int port)
        {
            var dataString = "A14" + FS
                              + version
                              + ETX;
            var lrc = this.LRC(dataString);
            var request = STX + dataString + lrc;
            var bytes = Encoding.UTF8.GetBytes(request);
            string base64ReqString = Convert.ToBase64String(bytes);
            await this.ExecuteCommand(base64ReqString, terminalIP, port);
        }
        #endregion
    }
}
