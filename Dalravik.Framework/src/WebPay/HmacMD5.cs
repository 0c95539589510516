using System.Security.Cryptography;

namespace Dalravik.Framework.WebPay
{
    /// <summary>
    /// The MD5 engine Yeepay.HmacSign drives (it builds the HMAC pads itself): update feeds bytes,
    /// finalize gives the 16-byte digest of everything fed since the last init.
    /// </summary>
    public class HmacMD5
    {
        private readonly MD5 md5 = MD5.Create();

        public void init()
        {
            md5.Initialize();
        }

        public void update(byte[] input, uint length)
        {
            md5.TransformBlock(input, 0, (int)length, null, 0);
        }

        public byte[] finalize()
        {
            md5.TransformFinalBlock(new byte[0], 0, 0);
            byte[] digest = md5.Hash;
            md5.Initialize();
            return digest;
        }
    }
}
