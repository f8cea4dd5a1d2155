/*
 * Converts text to and from Base64 through its UTF-8 bytes, so ConverFrom(ConverTo(s)) gives back
 * s, and ConverFrom throws FormatException on invalid Base64 input.
 */
using System;
using System.Text;

namespace BrineRex.Helpers
{
	public class Base64Helpers
    {
        public static string ConverTo(string stringToConver)
		{
			var plainTextBytes = Encoding.UTF8.GetBytes(stringToConver);
			return Convert.ToBase64String(plainTextBytes);
		}     

		public static string ConverFrom(string base64String)
		{
			var base64EncodedBytes = Convert.FromBase64String(base64String);
			return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
		}   
    }
}
