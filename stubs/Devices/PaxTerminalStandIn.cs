// Stand-in for the PAX card terminal (the default terminal type) that 002 Payment/Pax.cs drives through
// Payment/PaxTerminal.cs: an HTTP listener on 127.0.0.1 that takes GET "/?<base64 of STX + fields + ETX + LRC>",
// answers in the frame layout PaxTerminal's parsers read (field positions taken from those parsers), approves what
// it is asked for the amount asked (or refuses the next transaction when told, see RefuseNext), numbers its
// transactions and keeps the open batch, so that tip adjust, void, return, "View Trans" (R02), batch summary (R00)
// and batch close (B00) act on what was sold. It records every frame it received and every printout (A60), and
// writes a readable line per frame to an optional log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BrineRex.Stubs.Devices
{
    public sealed class PaxTerminalStandIn : IDisposable
    {
        const char STX = '\x02', ETX = '\x03', FS = '\x1c', US = '\x1f';
        const string Ok = "000000";
        const string Error = "100001";

        // The card the stand-in "reads": last four of a Visa test number, entry "4" (chip), card type "01" (VISA),
        // card present ("0"), the codes PaxTerminal's parser maps.
        const string AccountNo = "1111", EntryMode = "4", ExpireDate = "1230", CardType = "01", CardHolder = "TEST/CARDHOLDER";

        public string SerialNo { get; } = "STANDIN-0001";
        public string Model { get; } = "STAND-IN";
        /// <summary>Button the customer "presses" on a YES/NO dialog (A06); "1" is the first (YES).</summary>
        public string DialogButton { get; set; } = "1";
        /// <summary>Value "typed" into an entry box (A36); null answers the default value the request carries.</summary>
        public string EntryValue { get; set; }
        /// <summary>When set, the next card transaction is answered with this response code and makes nothing (e.g.
        /// "000100" declined by the host, "100002" cancelled on the terminal); then it is cleared.</summary>
        public string RefuseNext { get; set; }
        public int Port { get; }

        readonly HttpListener listener;
        readonly TextWriter log;
        readonly object gate = new object();
        readonly List<string[]> requests = new List<string[]>();
        readonly List<string> printouts = new List<string>();
        readonly List<Trans> batch = new List<Trans>();
        int lastTransNo;
        int batchNo = 1;

        sealed class Trans
        {
            public int No;
            public string Cmd;       // T00 credit, T02 debit
            public string Type;      // 01 sale, 02 return, 03 pre-auth, 04 post-auth, 17 void
            public int Amount, Tip, Cashback;   // cents
            public string EcrRef;
            public string Time;
            public bool Voided;
            public bool Captured;
            public int Approved => Amount + Tip + Cashback;
            public string AuthCode => "A" + No.ToString("D5");
            public int BatchNo;
            public string HostRef => BatchNo.ToString("D3") + No.ToString("D9");
        }

        PaxTerminalStandIn(int port, TextWriter log)
        {
            Port = port;
            this.log = log;
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Starts the terminal on 127.0.0.1:port (0 picks a free port, see Port).</summary>
        public static PaxTerminalStandIn Start(int port = 0, TextWriter log = null)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new PaxTerminalStandIn(port, log);
        }

        /// <summary>Every frame received, split on FS (field 0 is the command).</summary>
        public IReadOnlyList<string[]> Requests { get { lock (gate) return requests.ToArray(); } }
        /// <summary>The print data of every A60 frame.</summary>
        public IReadOnlyList<string> Printouts { get { lock (gate) return printouts.ToArray(); } }
        /// <summary>Number of transactions in the open batch.</summary>
        public int OpenBatchCount { get { lock (gate) return batch.Count; } }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { return; }
                try
                {
                    var raw = ctx.Request.RawUrl ?? "";
                    var q = raw.IndexOf('?');
                    var reply = Answer(q < 0 ? "" : Uri.UnescapeDataString(raw.Substring(q + 1)));
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    ctx.Response.ContentLength64 = bytes.Length;
                    await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (Exception ex)
                {
                    log?.WriteLine("pax: " + ex.Message);
                    try { ctx.Response.Abort(); } catch { }
                }
            }
        }

        /// <summary>Decodes one base64 frame and returns the reply frame ("" when it is not a valid frame).</summary>
        string Answer(string base64)
        {
            string frame;
            try { frame = Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
            catch { log?.WriteLine("pax: not base64: " + base64); return ""; }

            // STX, data ending in ETX, then the LRC: XOR of every char after STX up to and including ETX.
            if (frame.Length < 3 || frame[0] != STX || frame[frame.Length - 2] != ETX || Lrc(frame.Substring(1, frame.Length - 2)) != frame[frame.Length - 1])
            {
                log?.WriteLine("pax: bad frame: " + Readable(frame));
                return "";
            }
            var fields = frame.Substring(1, frame.Length - 3).Split(FS);
            string reply;
            lock (gate)
            {
                requests.Add(fields);
                reply = Handle(fields);
            }
            log?.WriteLine("pax <= " + Readable(frame.Substring(1, frame.Length - 3)));
            log?.WriteLine("pax => " + Readable(reply.Substring(1, reply.Length - 3)));
            return reply;
        }

        string Handle(string[] f)
        {
            var cmd = f[0];
            var ver = Field(f, 1);
            switch (cmd)
            {
                case "A00": // init: [5] serial, [6] model
                    return Reply(cmd, ver, Ok, "OK", SerialNo, Model);
                case "A16": // reset to idle
                case "A12": // clear message
                case "A14": // cancel
                    return Reply(cmd, ver, Ok, "OK");
                case "A06": // dialog: [5] button pressed
                    return Reply(cmd, ver, Ok, "OK", DialogButton);
                case "A36": // entry box: request [6] default value; reply [5] value
                    return Reply(cmd, ver, Ok, "OK", EntryValue ?? Field(f, 6));
                case "A56": // signature: reply [7] softkey (the single "DONE" key)
                    return Reply(cmd, ver, Ok, "OK", "", "", "1");
                case "A60": // print: request [2] copies, [3] data
                    printouts.Add(Field(f, 3));
                    return Reply(cmd, ver, Ok, "OK");
                case "T00":
                case "T02":
                    return Transaction(f);
                case "R00":
                    return Totals(f);
                case "R02":
                    return Detail(f);
                case "B00":
                    return BatchClose(f);
                default:
                    return Reply(cmd, ver, Error, "UNSUPPORTED COMMAND");
            }
        }

        // Request: [2] trans type, [3] amounts (amount US tip [US cashback] for sale/post-auth; tip alone for adjust),
        // [5] trace (ecr ref, or ecr ref US US US trans no for adjust/void/post-auth).
        string Transaction(string[] f)
        {
            var cmd = f[0];
            var ver = Field(f, 1);
            var type = Field(f, 2);
            var amounts = Field(f, 3).Split(US);
            var trace = Field(f, 5).Split(US);
            Trans t;
            if (RefuseNext != null && type != "00")
            {
                var code = RefuseNext;
                RefuseNext = null;
                return Reply(cmd, ver, code, code == "100002" ? "ABORTED" : "DECLINE");
            }
            switch (type)
            {
                case "00": // terminal menu
                    return Reply(cmd, ver, Ok, "OK");
                case "01": // sale
                    t = New(cmd, type, trace[0]);
                    t.Amount = Cents(amounts, 0);
                    t.Tip = Cents(amounts, 1);
                    t.Cashback = cmd == "T02" ? Cents(amounts, 2) : 0;
                    return TransReply(cmd, ver, type, t);
                case "02": // return
                case "03": // pre-auth
                    t = New(cmd, type, trace[0]);
                    t.Amount = Cents(amounts, 0);
                    return TransReply(cmd, ver, type, t);
                case "04": // post-auth of a pre-auth
                {
                    var auth = Find(trace, "03");
                    if (auth == null || auth.Captured)
                        return Reply(cmd, ver, Error, "PRE-AUTH NOT FOUND");
                    auth.Captured = true;
                    t = New(cmd, type, trace[0]);
                    t.Amount = Cents(amounts, 0);
                    t.Tip = Cents(amounts, 1);
                    return TransReply(cmd, ver, type, t);
                }
                case "06": // tip adjust: the sale keeps its number, its tip becomes the amount sent
                {
                    var sale = Find(trace, "01", "04");
                    if (sale == null)
                        return Reply(cmd, ver, Error, "TRANS NOT FOUND");
                    sale.Tip = Cents(amounts, 0);
                    return TransReply(cmd, ver, type, sale);
                }
                case "17": // void of a sale, post-auth or return
                {
                    var orig = Find(trace, "01", "02", "04");
                    if (orig == null)
                        return Reply(cmd, ver, Error, "TRANS NOT FOUND");
                    orig.Voided = true;
                    t = New(orig.Cmd, type, orig.EcrRef);
                    t.Amount = orig.Amount;
                    t.Tip = orig.Tip;
                    t.Cashback = orig.Cashback;
                    return TransReply(cmd, ver, type, t);
                }
                default:
                    return Reply(cmd, ver, Error, "UNSUPPORTED TRANS TYPE");
            }
        }

        Trans New(string cmd, string type, string ecrRef)
        {
            var t = new Trans { No = ++lastTransNo, Cmd = cmd, Type = type, EcrRef = ecrRef, Time = DateTime.Now.ToString("yyyyMMddHHmmss"), BatchNo = batchNo };
            batch.Add(t);
            return t;
        }

        /// <summary>The open-batch transaction named by trace sub-field 3, not voided, of one of the given types.</summary>
        Trans Find(string[] trace, params string[] types)
        {
            int no;
            if (trace.Length < 4 || !int.TryParse(trace[3], out no))
                return null;
            return batch.FirstOrDefault(x => x.No == no && !x.Voided && types.Contains(x.Type));
        }

        // Reply as GetTransactionResponse reads it: [5] host (code, message, auth code, host ref, trace no, batch no),
        // [6] trans type, [7] amounts in cents (approved, due, tip, cash back), [8] account, [9] trace (trans no, ecr ref, time).
        string TransReply(string cmd, string ver, string type, Trans t)
        {
            return Reply(cmd, ver, Ok, "OK",
                Sub("00", "APPROVED", t.AuthCode, t.HostRef, t.No.ToString(), t.BatchNo.ToString()),
                type,
                Sub(t.Approved.ToString(), "0", t.Tip.ToString(), t.Cashback.ToString()),
                Account(),
                Sub(t.No.ToString(), t.EcrRef, t.Time));
        }

        // Account block: [0] account no, [1] entry mode, [2] expiry, [6] card type, [7] card holder, [10] card present.
        static string Account()
        {
            return Sub(AccountNo, EntryMode, ExpireDate, "", "", "", CardType, CardHolder, "", "", "0");
        }

        // R02. Request [6] trans no (empty: the last one). Reply as GetLastCreditTransactionNo and
        // GetDisplayTransactionResponse read it: [5] last trans no, [7] host (code, message, auth code), [8] EDC type,
        // [11] amounts in cents (approved, due, tip, cash back), [12] account, [13] trace (trans no, ecr ref, time).
        string Detail(string[] f)
        {
            var cmd = f[0];
            var ver = Field(f, 1);
            var last = batch.Count > 0 ? batch[batch.Count - 1].No : 0;
            int no;
            var t = int.TryParse(Field(f, 6), out no) ? batch.FirstOrDefault(x => x.No == no) : batch.LastOrDefault();
            if (t == null)
                return Reply(cmd, ver, Error, "TRANS NOT FOUND", last.ToString());
            return Reply(cmd, ver, Ok, "OK",
                last.ToString(),
                t.No.ToString(),
                Sub("00", t.Voided ? "VOIDED" : "APPROVED", t.AuthCode),
                t.Cmd == "T02" ? "02" : "01",
                t.Type,
                "",
                Sub(t.Approved.ToString(), "0", t.Tip.ToString(), t.Cashback.ToString()),
                Account(),
                Sub(t.No.ToString(), t.EcrRef, t.Time));
        }

        // R00. Reply [5] EDC type, [6] "credit&debit" as GetTotalReportResponse reads it (all ints, cents):
        // credit sale count=amount=forced count=amount=return count=amount=pre-auth count=amount=post-auth count=amount,
        // debit sale count=amount=return count=amount. Voided transactions and voids are left out.
        string Totals(string[] f)
        {
            var credit = string.Join("=", Count("T00", "01"), Sum("T00", "01"), 0, 0, Count("T00", "02"), Sum("T00", "02"),
                Count("T00", "03"), Sum("T00", "03"), Count("T00", "04"), Sum("T00", "04"));
            var debit = string.Join("=", Count("T02", "01"), Sum("T02", "01"), Count("T02", "02"), Sum("T02", "02"));
            return Reply(f[0], Field(f, 1), Ok, "OK", Field(f, 2), credit + "&" + debit);
        }

        // B00. Reply as GetBatchCloseResponse reads it: [5] host (.., [5] batch no), [6] counts and [7] net amounts
        // (cents) as credit=debit=EBT=gift=loyalty=check. Then the batch is cleared; transaction numbers go on.
        string BatchClose(string[] f)
        {
            var creditCount = Count("T00", "01") + Count("T00", "04") + Count("T00", "02");
            var debitCount = Count("T02", "01") + Count("T02", "02");
            var creditNet = Sum("T00", "01") + Sum("T00", "04") - Sum("T00", "02");
            var debitNet = Sum("T02", "01") - Sum("T02", "02");
            var reply = Reply(f[0], Field(f, 1), Ok, "OK",
                Sub("00", "BATCH CLOSED", "", "", "", batchNo.ToString()),
                string.Join("=", creditCount, debitCount, 0, 0, 0, 0),
                string.Join("=", creditNet, debitNet, 0, 0, 0, 0));
            batch.Clear();
            batchNo++;
            return reply;
        }

        int Count(string cmd, string type) => batch.Count(x => x.Cmd == cmd && x.Type == type && !x.Voided);
        int Sum(string cmd, string type) => batch.Where(x => x.Cmd == cmd && x.Type == type && !x.Voided).Sum(x => x.Approved);

        /// <summary>
        /// Reply frame: STX, [0] status, [1] command + 1 (T00 -> T01, T02 -> T03, as Pax.cs maps them), [2] version,
        /// [3] response code, [4] message, then the given fields, an empty last field (so no read field carries the
        /// ETX), ETX and the LRC.
        /// </summary>
        static string Reply(string cmd, string ver, string code, string message, params string[] more)
        {
            int n;
            var replyCmd = cmd.Length == 3 && int.TryParse(cmd.Substring(1), out n) ? cmd.Substring(0, 1) + (n + 1).ToString("D2") : cmd;
            var fields = new List<string> { "0", replyCmd, ver, code, message };
            fields.AddRange(more);
            fields.Add("");
            var data = string.Join(FS.ToString(), fields) + ETX;
            return STX + data + Lrc(data);
        }

        static char Lrc(string data)
        {
            int bcc = 0;
            foreach (var ch in data)
                bcc ^= ch;
            return (char)bcc;
        }

        static string Sub(params string[] parts) => string.Join(US.ToString(), parts);
        static string Field(string[] f, int i) => i < f.Length ? f[i] : "";
        static int Cents(string[] parts, int i)
        {
            int v;
            return i < parts.Length && int.TryParse(parts[i], out v) ? v : 0;
        }

        static string Readable(string s)
        {
            var sb = new StringBuilder();
            foreach (var ch in s)
            {
                switch (ch)
                {
                    case FS: sb.Append('|'); break;
                    case US: sb.Append('^'); break;
                    case '\n': sb.Append("\\n"); break;
                    default:
                        if (ch < ' ') sb.Append($"<{(int)ch:X2}>"); else sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
