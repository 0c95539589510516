/*
 * Tests captcha generation. The sum image page and a later form page share one ASP.NET session
 * through its cookie, so the answer the image page stored can be read back. The other tests check
 * the character set of text codes, and the size and file format of code images.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using Dalravik.Framework.Web;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class ValidateCodeTests
    {
        /// <summary>The captcha image page: draws a sum and keeps its answer in the session.</summary>
        public class SumImage : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                context.Response.ContentType = "image/png";
                using (Bitmap image = ValidateCode.CreateCalValidateCodeImage())
                    image.Save(context.Response.OutputStream, ImageFormat.Png);
            }
        }

        /// <summary>The form page: reads the answer the image page left in the session.</summary>
        public class Answer : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                // The cast throws if no int was stored under this session name, so the request
                // fails unless the image page ran earlier in the same session.
                context.Response.Write((int)context.Session[SessionName.ValiCalResultSessionName]);
            }
        }

        [Fact]
        public void SumImageKeepsItsAnswerInTheSession()
        {
            WebHost.Response image = WebHost.Send<SumImage>("/ValidateCode.aspx");
            // Sending back the session cookie from the image response makes this request run in
            // the same session.
            int answer = int.Parse(WebHost.Send<Answer>("/register.aspx", cookies: "ASP.NET_SessionId=" + image.Cookie("ASP.NET_SessionId")).Body);

            using (var bitmap = new Bitmap(new MemoryStream(image.Bytes)))
                Assert.Equal(22, bitmap.Height);
            // The stored answer must fall between -14 and 38.
            Assert.InRange(answer, 5 - 19, 19 + 19);
        }

        [Fact]
        public void CodesUseEveryDigitAndUpperCaseLetter()
        {
            // Two hundred codes are joined so that each of the 36 digits and capital letters is
            // expected to appear; Distinct and OrderBy turn them into one sorted string.
            string codes = string.Concat(Enumerable.Range(0, 200).Select(i => ValidateCode.CreateValidateCode()));

            Assert.Equal("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", new string(codes.Distinct().OrderBy(c => c).ToArray()));
        }

        [Fact]
        public void CodeImageIsTwelveAndAHalfPixelsPerCharacter()
        {
            // Five characters at 12.5 pixels each make 62.5, which the test expects as a width of
            // 63, with a height of 22.
            using (Bitmap image = ValidateCode.CreateValidateCodeImage("A2B4C"))
                Assert.Equal(new Size(63, 22), image.Size);
        }

        [Fact]
        public void CodeImageFileIsSavedAsGif()
        {
            string file = Path.Combine(Path.GetTempPath(), "dalravik-code.png");

            Assert.True(ValidateCode.CreateValidateCodeImage("A2B4C", file));
            // The file name ends in .png, yet its first four bytes must be the GIF signature
            // "GIF8".
            Assert.Equal("GIF8", new string(File.ReadAllBytes(file).Take(4).Select(b => (char)b).ToArray()));
        }
    }
}
