/*
 * Small string utilities that strip and format digits, shorten order numbers and compute a Base64
 * HMAC-SHA1 signature.
 */
using System;
using System.Text;

namespace BrineRex.Helpers
{
    public static class StringHelpers
    {
        /// <summary>
        /// Removes only the eight listed characters, so letters, dots and plus signs stay: "(12)
        /// 345-67 89" becomes "123456789". Null or empty input gives an empty string.
        /// </summary>
        internal static string GetDigitOnly(this string input)
        {
            if (!string.IsNullOrEmpty(input))
                return input.Replace("-", "").Replace(" ", "").Replace(";", "").Replace("?", "").Replace("/", "").Replace("%", "").Replace("(", "").Replace(")", "");
            else
                return string.Empty;
        }

        internal static string Encrypt(string rawPassword, string username)
        {
            return rawPassword;
        }

        internal static string Decrypt(string encryptedPassword, string username)
        {
            return encryptedPassword;
        }

        /// <summary>
        /// Key and data are UTF-8 encoded, and the 20-byte hash comes back as 28 Base64 characters.
        /// </summary>
        public static string HMACSHA1(string key, string dataToSign)
        {
            //We are using PCL - SSH Cryptography to fulfill the HMACSHA1
            SshNet.Security.Cryptography.HMACSHA1 hash = new SshNet.Security.Cryptography.HMACSHA1(Encoding.UTF8.GetBytes(key));
            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(dataToSign);
            return Convert.ToBase64String(hash.ComputeHash(dataBuffer));
        }

        /// <summary>
        /// Inserts a hyphen after the third character, so "1234567" becomes "123-4567"; three or
        /// fewer characters come back unchanged, and null throws.
        /// </summary>
        internal static string GetFormatted(this string unformattedString)
        {
            string s = string.Empty;

            if (unformattedString.Length > 3)
            {
                s = unformattedString.Substring(0,3) + "-";
                s += unformattedString.Substring(3);                
            }
            else
            {
                s = unformattedString;
            }
            return s;
        }

        /// <summary>
        /// Drops the first nine characters: a 12-character number keeps its last three, exactly
        /// nine characters gives an empty string, and shorter input comes back whole.
        /// </summary>
        internal static string GetShortOrderNumber(string orderNumber)
        {
            if (!string.IsNullOrEmpty(orderNumber)) 
            { 
                if(orderNumber.Length < 9)
                {
                    return orderNumber;
                }
                else
                {
                    return orderNumber.Substring(9);
                }                         
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
