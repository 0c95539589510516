/*
 * Converts between text and Base64 through a character encoding chosen by name. Each method falls
 * back to returning its input when the step inside its try block fails.
 */
namespace Dalravik.Framework.Web {
    using System;
    using System.Text;

    public static class EncryptUtility {

        public static string  DecodeBase64(string characterCode,string code)
        {
            string decode = "";
            // Invalid Base64 throws FormatException here, outside the try. Only the text decoding
            // step falls back to the input.
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(characterCode).GetString(bytes);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }

        public static string EncodeBase64(string characterCode, string code)
        {
            string encode = "";
            byte[] bytes = Encoding.GetEncoding(characterCode).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }
    }
}
