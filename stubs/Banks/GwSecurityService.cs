// Stand-in for Com.Cmbc.CC.Gateway.Security, China Minsheng Bank's .NET library for card
// e-payment (called by WebPay/CMBC.cs); a payment provider's library, not rebuilt. It does no
// cryptography: encrypt is plain Base64 of the UTF-8 text and decrypt gives back what encrypt
// was given. The key paths are not read.
using System;
using System.Text;

namespace Com.Cmbc.CC.Gateway.Security
{
    public class GwSecurityService
    {
        public static GwSecurityService Create(string privateKeyPath, string publicKeyPath)
        {
            return new GwSecurityService();
        }

        public string encrypt(string plain)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
        }

        public string decrypt(string cipher)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(cipher));
        }
    }
}
