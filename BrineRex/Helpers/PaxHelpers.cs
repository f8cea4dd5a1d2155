/*
 * Builds framed request strings for a payment terminal and reads fields from its replies. Each
 * builder joins a command, the version argument and positional fields with FS, puts sub-fields
 * inside a field between US separators, ends the message with ETX, computes an LRC character over
 * that text, adds STX in front and returns the UTF-8 bytes as Base64. InitiateResponse and
 * GetCreditSaleResponse split a reply on FS and read fields by position into local values.
 */
using System;
using System.Linq;
using System.Text;

namespace BrineRex.Helpers
{
    public class PaxHelpers
    {

        /// <summary>
        /// Each separator is a one-character string made from its ASCII control code. Codes below
        /// 128 decode to exactly that character in UTF-8.
        /// </summary>
        readonly static string STX = Encoding.UTF8.GetString(new byte[] { 2 }, 0, 1);
        readonly static string ETX = Encoding.UTF8.GetString(new byte[] { 3 }, 0, 1);
        readonly static string FS = Encoding.UTF8.GetString(new byte[] { 28 }, 0, 1);
        readonly static string ACK = Encoding.UTF8.GetString(new byte[] { 6 }, 0, 1);
        readonly static string NAK = Encoding.UTF8.GetString(new byte[] { 21 }, 0, 1);
        readonly static string US = Encoding.UTF8.GetString(new byte[] { 31 }, 0, 1);
        readonly static string GS = Encoding.UTF8.GetString(new byte[] { 29 }, 0, 1);
        readonly static string RS = Encoding.UTF8.GetString(new byte[] { 30 }, 0, 1);
        readonly static string EOT = Encoding.UTF8.GetString(new byte[] { 4 }, 0, 1);
        readonly static string COMMA = Encoding.UTF8.GetString(new byte[] { 44 }, 0, 1);
        readonly static string COLON = Encoding.UTF8.GetString(new byte[] { 58 }, 0, 1);
        public readonly static string resetPrinter = Encoding.UTF8.GetString(new byte[] { 27, 64 }, 0, 2);

        /// <summary>
        /// XORs the character codes of the text together. Callers pass the message from the command
        /// through ETX, so STX is excluded from the check. For example, "A00" gives 0x41 ^ 0x30 ^
        /// 0x30 = 0x41, which is 'A'. Empty input gives character 0.
        /// </summary>
        static string LRC(string data)
        {
            int initialValue = 0;
            string hexString = data;

            foreach (var c in hexString)
            {
                initialValue ^= c;
            }

            return ((char)initialValue).ToString();
        }



        public static string InitiateTerminal(string version)
        {
            // The simplest frame: command, FS, version, ETX, with no further fields.
            var responseString = "A00" + FS + version + ETX;
            var lrc = LRC(responseString);
            // STX is added only after the LRC is computed, which keeps it out of the check
            // character.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }
        public static void InitiateResponse(string responseString)
        {
            // Needs at least seven FS-separated fields, or the indexing throws. Field 11 is read
            // only when more than eleven fields are present.
            var arr = responseString.Split(FS.ToCharArray()).ToArray();
            var reply = arr[2];
            var responseTotals = arr[3];
            var debitCounter = arr[4];
            var creditCounter = arr[5];
            var loyaltyInfo = arr[6];
            if (arr.Count() > 11)
            {
                var maxTransNbr = arr[11];
            }

        }


        public static string RebootTerminal(string version)
        {
            var responseString = "A26" + FS + version + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }

        public static string DoMenu(string version, string refno)
        {
            // The two-digit code after the version selects the transaction within the T00 command.
            // In this message every later field is empty except refno.
            var responseString = "T00" + FS + version + FS + "00" + FS + FS + FS + refno + FS + FS + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }


        public static string DoCreditSale(string version, decimal amount, decimal tip, decimal tax, string refno, string clerkid = null)
        {
            // Amounts are sent in cents. 12.34 becomes 1234, and decimal Math.Round rounds halves
            // to even, so 0.125 becomes 12 and 0.135 becomes 14. The amount field holds the
            // amount, the tip, two empty sub-fields and then the tax, separated by US. A null
            // clerkid is concatenated as an empty field.
            var responseString = "T00" + FS + version + FS + "01" + FS + Math.Round(amount * 100, 0) + US + Math.Round(tip * 100, 0) + US + US + US + Math.Round(tax * 100, 0) + FS + FS
                + refno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }




        public static string DoCreditAdjust(string version, decimal tipamount, string refno, string transno,  string clerkid = null)
        {
            // Only the tip amount is sent. The refno and transno share one field, with two empty
            // sub-fields between them.
            var responseString = "T00" + FS + version + FS + "06" + FS + Math.Round(tipamount * 100, 0) + FS + FS + refno + US + US + US + transno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }


        public static string DoCreditVoidSale(string version, string refno, string transno, string clerkid = null)
        {
            // The amount field is left empty; the transaction is identified by refno and transno.
            var responseString = "T00" + FS + version + FS + "17" + FS + FS + FS + refno + US + US + US + transno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }


        public static string DoCreditReturn(string version, decimal amount, decimal tax, string refno, string clerkid = null)
        {
            // The tax is the fifth sub-field here too, after the amount and three empty
            // sub-fields, matching its position in the sale message.
            var responseString = "T00" + FS + version + FS + "02" + FS + Math.Round(amount * 100, 0) + US + US + US + US + Math.Round(tax * 100, 0) + FS + FS + refno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }



        public static string DoCreditPreAuth(string version, decimal amount, string refno, string clerkid = null)
        {
            // Sends only the amount, with no tip or tax sub-fields.
            var responseString = "T00" + FS + version + FS + "03" + FS + Math.Round(amount * 100, 0) + FS + FS + refno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }



        public static string DoCreditPostAuth(string version, decimal amount, decimal tip, string refno, string transno, string clerkid = null)
        {
            // Sends the amount and the tip, and names the earlier authorization by refno and
            // transno.
            var responseString = "T00" + FS + version + FS + "04" + FS + Math.Round(amount * 100, 0) + US + Math.Round(tip * 100, 0) + FS + FS + refno + US + US + US + transno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }


        /// <summary>
        /// Unlike the other builders, the parameters come in the order transno, clerkid, refno, so
        /// callers must pass them in that order.
        /// </summary>
        public static string DoCreditVoidAuth(string version, string transno, string clerkid, string refno)
        {
            var responseString = "T00" + FS + version + FS + "19" + FS + FS + FS + refno + US + US + US + transno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }




        public static string DoCreditVerify(string version, string refno, string clerkid = null)
        {
            // Sends no amount field, only refno and the optional clerk.
            var responseString = "T00" + FS + version + FS + "24" + FS + FS + FS + refno + FS + FS + clerkid + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }


        public static void GetCreditSaleResponse(string responseString)
        {
            // Needs at least four FS-separated fields before any guard applies. Each later field
            // is read only when the count is above that field's index plus one. The sub-field
            // splits then assume enough entries: at least six in field 5, eight in field 7, eleven
            // in field 8 and three in field 9, otherwise indexing throws.
            var arr = responseString.Split(FS.ToCharArray()).ToArray();
            var command = arr[0];
            var status = arr[2];
            var result = arr[3];
            if (arr.Count() >= 5)
            {
                var hostRspcode = arr[4];
            }
            if (arr.Count() > 6) 
            {
                var applicationcodes = arr[5].Split(US.ToCharArray()).ToArray();
                var creditCardType = applicationcodes[0];
                var approved = applicationcodes[1];
                var hostRspCode = applicationcodes[2];
                var transNo = applicationcodes[3];
                var authCode = applicationcodes[4];
                var totalAmount = applicationcodes[5];

            }
            if (arr.Count() > 7)
            {
                var referenceInfo = arr[6];
            }

            if (arr.Count() > 8)
            {
                var amounts = arr[7].Split(US.ToCharArray()).ToArray();
                int authrized_amt;
                int tip_amt;
                int approved_amt;
                int tax_amt;
                int cashback_amt;
                int balance_amt1;
                int balance_amt2;
                int balance_amt3;
                // Each amount is parsed as an int. An empty or non-numeric sub-field yields 0, and
                // each result overwrites parsed_amt.
                int parsed_amt = Int32.TryParse(amounts[0], out authrized_amt) ? authrized_amt : 0;
                parsed_amt = Int32.TryParse(amounts[1], out tip_amt) ? tip_amt : 0;
                parsed_amt = Int32.TryParse(amounts[2], out approved_amt) ? approved_amt : 0;
                parsed_amt = Int32.TryParse(amounts[3], out tax_amt) ? tax_amt : 0;
                parsed_amt = Int32.TryParse(amounts[4], out cashback_amt) ? cashback_amt : 0;
                parsed_amt = Int32.TryParse(amounts[5], out balance_amt1) ? balance_amt1 : 0;
                parsed_amt = Int32.TryParse(amounts[6], out balance_amt2) ? balance_amt2 : 0;
                parsed_amt = Int32.TryParse(amounts[7], out balance_amt3) ? balance_amt3 : 0;

            }

            if (arr.Count() > 9)
            {
                var approvalinfo = arr[8].Split(US.ToCharArray()).ToArray(); ;
                var entryMode = approvalinfo[0];
                var avsthersholdtype = approvalinfo[1];
                var avsresult = approvalinfo[2];
                var paymentmedia = approvalinfo[6];
                var donationrequest = approvalinfo[7];
                var encodetype = approvalinfo[10];
            }
            if (arr.Count() > 10)
            {
                var clerkinfo = arr[9].Split(US.ToCharArray()).ToArray();
                var refId1 = clerkinfo[0];
                var refId2 = clerkinfo[1];
                var refId3 = clerkinfo[2];
            }
        }



        public static string DoDebitSale(string version, decimal amount, string refno)
        {
            // Uses the T02 command with the same "01" code position. It sends only the amount and
            // refno and has no clerk field.
            var responseString = "T02" + FS + version + FS + "01" + FS + Math.Round(amount * 100, 0) + FS + FS + refno + FS + FS + FS + FS + FS + FS + ETX;
            var lrc = LRC(responseString);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(STX + responseString + lrc));
        }
    }
}
