/*
 * Holds printer control sequences as strings, built once as static fields or on demand by methods,
 * for callers to splice into receipt text. Most are made by encoding a char array to UTF-8 and
 * decoding it back with a count equal to the char count. That gives back the same chars when every
 * value is below 128. Sequences with higher values go through ISO-8859-1, which maps each byte
 * 0–255 to one char of the same value. The barcode and QR methods put a header and a length taken
 * from the input in front of the data. Nothing here turns the strings into bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrineRex.Helpers
{
    public class PrinozoPrintCode
    {
        /// <summary>
        /// Each field is built once, when the class loads. The count passed to GetString must equal
        /// the array length: a smaller count drops trailing chars, and a larger one throws.
        /// </summary>
        public static readonly string resetPrinter = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)64 }), 0, 2);
        // Select character code table
        public static readonly string selectCharacterCodeKorea = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)116, (char)13 }), 0, 3);

        // Other code
        public static readonly string setVietnameseChar = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)82, (char)16 }), 0, 3);
        /// <summary>
        /// These three differ from setVietnameseChar only in the third char, and all four share the
        /// same first two chars.
        /// </summary>
        public static readonly string setUSAChar = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)82, (char)0 }), 0, 3);
        public static readonly string setKoreaChar = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)82, (char)13 }), 0, 3);
        public static readonly string setChineseChar = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)82, (char)15 }), 0, 3);
        /// <summary>
        /// These share their first two chars with selectCharacterCodeKorea and vary only in the
        /// last char, written here as hex escapes.
        /// </summary>
        public static readonly string setVietnameseCharTable52 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)116, '\x34' }), 0, 3);
        public static readonly string setUSACharTable = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)116, '\x0' }), 0, 3);
        public static readonly string setVietnameseCharTable30 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)116, '\x1e' }), 0, 3);
        public static readonly string setVietnameseCharTable31 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)116, '\x1f' }), 0, 3);

        // set char size
        public static readonly string setKitchenRegularSize = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)1 }), 0, 3);
        /// <summary>
        /// setKitchenWideSize has the same three chars as setCharSize2, and setKitchenSmallSize the
        /// same as setCharSize1. Editing one member of a pair leaves the other unchanged.
        /// </summary>
        public static readonly string setKitchenWideSize = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)16 }), 0, 3);
        public static readonly string setKitchenSmallSize = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)0 }), 0, 3);

        /// <summary>
        /// The number in each name is not the value of the third char: setCharSize4 ends in 17,
        /// setCharSize8 in 52 and setCharSize12 in 102.
        /// </summary>
        public static readonly string setCharSize1 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)0 }), 0, 3);
        public static readonly string setCharSize2 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)16 }), 0, 3);
        public static readonly string setCharSize4 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)17 }), 0, 3);
        public static readonly string setCharSize8 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)52 }), 0, 3);
        public static readonly string setCharSize12 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)33, (char)102 }), 0, 3);
        // set Align
        public static readonly string leftAlign = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)97, (char)48 }), 0, 3);
        /// <summary>
        /// The three alignment strings differ only in their last char, 48, 49 or 50, which are the
        /// digit chars '0' to '2'.
        /// </summary>
        public static readonly string centerAlign = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)97, (char)49 }), 0, 3);
        public static readonly string rightAlign = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)97, (char)50 }), 0, 3);

        // set Emphasized and Underline
        public static readonly string underlineModeOff = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)45, (char)48 }), 0, 3);
        public static readonly string underlineModeOn = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)45, (char)49 }), 0, 3);
        /// <summary>
        /// Double-strike, emphasize and reverse end in 0 or 1, while underline and the font
        /// selectors end in the digit chars from 48 upward.
        /// </summary>
        public static readonly string doubleStrikeModeOff = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)71, (char)0 }), 0, 3);
        public static readonly string doubleStrikeModeOn = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)71, (char)1 }), 0, 3);
        public static readonly string setFontA = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)77, (char)48 }), 0, 3);
        public static readonly string setFontB = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)77, (char)49 }), 0, 3);
        public static readonly string setFontC = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)77, (char)50 }), 0, 3);
        public static readonly string emphasizeModeOn = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)69, (char)1 }), 0, 3);
        public static readonly string emphasizeModeOFF = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)69, (char)0 }), 0, 3);
        public static readonly string reverseModeOn = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)66, (char)1 }), 0, 3);
        public static readonly string reverseModeOff = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)66, (char)0 }), 0, 3);

        // feed in one line and tearoff
        public static readonly string lineFeed = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)10 }), 0, 1);
        /// <summary>
        /// Built from bytes through ISO-8859-1 because its last byte is above 127. ISO-8859-1 turns
        /// it into one char of the same value, whereas UTF-8 decoding of that lone byte would give
        /// a replacement char.
        /// </summary>
        public static readonly string tearOff = Encoding.GetEncoding("iso-8859-1").GetString(new byte[] { 0x1B, 0x4A, 0xaf }, 0, 3);
        /// <summary>
        /// Starts with the same two chars as resetPrinter, so sending it also sends that sequence
        /// before the remaining three.
        /// </summary>
        public static readonly string autoCut = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)64, (char)29, (char)86, (char)1 }), 0, 5);

        // for open cash drawer
        public static readonly string openCashDrawer1 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)112, '\x00', '\x32', '\x32' }), 0, 5);
        public static readonly string openCashDrawer2 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)112, '\x01', '\x32', '\x32' }), 0, 5);
        /// <summary>
        /// Raw bytes decoded as UTF-8 with no encode step. All of them are below 0x80, so each
        /// becomes one char of the same value.
        /// </summary>
        public static readonly string posxOpenCashDrawer = Encoding.UTF8.GetString(new byte[] { 0x10, 0x14, 0x00, 0x00, 0x00 }, 0, 5);

        // sound buzzer direct
        public static readonly string soundBuzzerDirect = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)16, (char)20, (char)3, (char)1, (char)0, (char)0, (char)1, (char)0 }), 0, 8);

        // sound buzzer
        public static readonly string soundBuzzer = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)40, (char)65, (char)3, (char)0, (char)0, (char)97, (char)1, (char)1 }), 0, 9);
        /// <summary>
        /// The two HRI strings differ only in their last char, 1 or 2.
        /// </summary>
        public static readonly string setHRI1 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)72, (char)1 }), 0, 3);
        public static readonly string setHRI2 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)72, (char)2 }), 0, 3);
        public static readonly string posxClearScreen = Encoding.UTF8.GetString(new byte[] { 0x01, 0x1A, 0x1C, 0x04, 0x00 }, 0, 5);
        /// <summary>
        /// The two label feed strings differ only in their sixth char, 0x41 or 0x42.
        /// </summary>
        public static readonly string FeedLabelToPeelingPost = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)0x1c, (char)40, (char)76, (char)0x02, (char)0x00, (char)0x41, (char)0x30 }), 0, 7);
        public static readonly string FeedLabelToCuttingPost = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)0x1c, (char)40, (char)76, (char)0x02, (char)0x00, (char)0x42, (char)0x30 }), 0, 7);
        /// <summary>
        /// A fixed sequence of eleven chars, all below 128. It carries no image data itself.
        /// </summary>
        public static readonly string PrintImage = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)29, (char)40, (char)76, (char)0x06, (char)0x00, (char)0x30, (char)0x45, (char)0x47, (char)0x31, (char)0x01, (char)0x01 }), 0, 11);

        /// <summary>
        /// height is cast straight to a char. Values 0–127 come back unchanged. From 128 up, UTF-8
        /// encodes that char as two bytes, the count of 3 cuts off the second, and the decoded
        /// string no longer holds the value, so keep height in 0–127.
        /// </summary>
        public static string setLineSpacing(int height)
        {
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(new char[] { (char)27, (char)51, (char)height }), 0, 3);
        }

        /// <summary>
        /// Built directly with no encoding round trip, so any height up to 255 stays a single char
        /// of that value. Larger ints keep only their low 16 bits.
        /// </summary>
        public static string setBarCodeHeight(int height)
        {
            return new string(new char[] { (char)29, (char)104, (char)height });
        }

        /// <summary>
        /// The layout is three header chars, one length char, then the data. Example:
        /// "012345678905" gives a 16-char string with the char 12 at index 3. A null codeData
        /// throws at ToCharArray, and lengths of 128 or more do not survive the UTF-8 round trip as
        /// one char.
        /// </summary>
        public static string GetBarCodeUPCAString(string codeData)
        {
            char[] data = codeData.ToCharArray();
            int data_size = data.Length;
            char[] size = { (char)data_size };
            char[] header = { (char)29, 'k', 'A' };
            char[] result = new char[header.Length + data.Length + 1];
            header.CopyTo(result, 0);
            size.CopyTo(result, 3);
            data.CopyTo(result, 4);
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(result), 0, result.Length);
        }

        /// <summary>
        /// Same layout as the UPC-A method; only the third header char differs.
        /// </summary>
        public static string GetBarCodeUPCEString(string codeData)
        {
            char[] data = codeData.ToCharArray();
            int data_size = data.Length;
            char[] size = { (char)data_size };
            char[] header = { (char)29, 'k', 'B' };
            char[] result = new char[header.Length + data.Length + 1];
            header.CopyTo(result, 0);
            size.CopyTo(result, 3);
            data.CopyTo(result, 4);
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(result), 0, result.Length);
        }

        public static string GetBarCode128BString(string codeData)
        {
            // The two-char "{B" prefix becomes part of the data and counts toward the length char.
            // Example: "ABC" becomes "{BABC", so the length char is 5 and the result is 9 chars.
            codeData = "{B" + codeData;
            char[] data = codeData.ToCharArray();
            int data_size = data.Length;
            char[] size = { (char)data_size };
            char[] header = { (char)29, 'k', 'I' };
            char[] result = new char[header.Length + data.Length + 1];
            header.CopyTo(result, 0);
            size.CopyTo(result, 3);
            data.CopyTo(result, 4);
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(result), 0, result.Length);
        }

        public static string GetBarCode128CString(string codeData)
        {
            // Same as the 128B method with "{C" as the prefix. The data is passed on as given.
            codeData = "{C" + codeData;
            char[] data = codeData.ToCharArray();
            int data_size = data.Length;
            char[] size = { (char)data_size };
            char[] header = { (char)29, 'k', 'I' };
            char[] result = new char[header.Length + data.Length + 1];
            header.CopyTo(result, 0);
            size.CopyTo(result, 3);
            data.CopyTo(result, 4);
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(result), 0, result.Length);
        }

        public static string GetQRCodeString(string codeContent)
        {
            string qrCodeContent = codeContent;
            // The declared length is the content length plus 3, split into a low byte and a high
            // byte. Example: 300 chars give 303, so length1 is 47 and length2 is 1. Empty content
            // gives 3 and 0.
            var length = qrCodeContent.Length + 3;
            byte length1 = (byte)(length % 256), length2 = (byte)(length / 256);
            // This block is decoded with ISO-8859-1 so that length bytes above 127 stay single
            // chars of the same value. The content is appended right after it, as is.
            var qRcodeString = Encoding.GetEncoding("iso-8859-1").GetString(new byte[]{
                0x1D, 0x28, 0x6B, length1, length2, 0x31, 0x50, 0x30
            }, 0, 8) + qrCodeContent;
            // The remaining four blocks are fixed and use only bytes below 0x80, so UTF-8 decoding
            // gives one char per byte. They always follow the content, in this order.
            qRcodeString += Encoding.UTF8.GetString(new byte[]{
                0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x30
            }, 0, 8);

            qRcodeString += Encoding.UTF8.GetString(new byte[]{
                0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x05
            }, 0, 8);
            qRcodeString += Encoding.UTF8.GetString(new byte[]{
                0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00
            }, 0, 9);

            qRcodeString += Encoding.UTF8.GetString(new byte[] {
                0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30
            }, 0, 8);
            return qRcodeString;
        }

        public static string LoadImageDataToPrinterBufffer(byte[] imagebytes)
        {
            // The header chars include 139 and 128, which ISO-8859-1 encodes as single bytes of
            // the same value. A null imagebytes throws later, at imagebytes.Length.
            byte[] commandheader = Encoding.GetEncoding("iso-8859-1").GetBytes(new char[]{
                (char)29, (char)40, (char)76, (char)139, (char)7, (char)48, (char)67, (char)48, (char)71, (char)49, (char)1, (char)128, (char)0, (char)120, (char)0, (char)49
            });
            // One byte more than header plus image is allocated and never written, so the string
            // ends in a zero char. Example: 100 image bytes give 117 chars.
            byte[] result = new byte[commandheader.Length + imagebytes.Length + 1];

            commandheader.CopyTo(result, 0);
            imagebytes.CopyTo(result, commandheader.Length);
            // ISO-8859-1 maps every byte to one char of the same value, so image bytes above 127
            // are kept, which UTF-8 decoding would not do.
            return Encoding.GetEncoding("iso-8859-1").GetString(result, 0, result.Length);
        }
    }
}
