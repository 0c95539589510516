/*
 * Makes verification codes and draws them as small noisy images. Text codes are five characters
 * chosen with a cryptographic random generator. Drawing sets the image size from the text length,
 * adds silver lines, gradient text, random pixels and a border. The result is either returned as a
 * Bitmap or saved as a GIF. The arithmetic variant picks two numbers and an operator, draws the
 * expression, and stores the answer in session under SessionName.ValiCalResultSessionName. It
 * therefore needs a current HttpContext with session state.
 */
using System;
using System.Text;
using System.Drawing;
using System.Security.Cryptography;

namespace Dalravik.Framework.Web
{
    public class ValidateCode
    {
        /// <summary>
        /// 创建验证码,默认验证码从A-Z,0-9中随机从产生五位的大写字母或者数字
        /// </summary>
        public static string CreateValidateCode()
        {
            int chCode;
            char chJ;
            string s = string.Empty;
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator chRandom = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < 5; i++)
                {
                    chRandom.GetBytes(buffer);
                    // Masking with int.MaxValue clears the sign bit, so the value is non-negative
                    // and every remainder below falls in range.
                    chCode = BitConverter.ToInt32(buffer, 0) & int.MaxValue;
                    // The parity of the random value decides digit or letter, so each is about
                    // equally likely; the rest of the value picks the character.
                    if (chCode % 2 == 0)
                    {
                        // Example: 1234 is even, and 1234 / 2 = 617, with 617 % 10 = 7, giving
                        // '7'.
                        chJ = (char)('0' + (char)(chCode / 2 % 10));
                    }
                    else
                    {
                        // Example: 1235 is odd, and 1235 / 2 = 617, with 617 % 26 = 19, giving 'A'
                        // + 19 = 'T'.
                        chJ = (char)('A' + (char)(chCode / 2 % ('Z' - 'A' + 1)));
                    }
                    s += chJ.ToString();
                }
            }

            return s;
        }


        /// <summary>
        /// 创建验证码图片,将验证码以指定的字体赋在图片上,并将图片数据返回
        /// </summary>
        public static Bitmap CreateValidateCodeImage(string validateCode)
        {
            // A null, empty or all-space code gives no image at all.
            if (validateCode == null || validateCode.Trim() == string.Empty)
            {
                return null;
            }


            // Width is 12.5 px per character, rounded up, and height is 22. A five-character code
            // gives 63 × 22 and "12 + 15" gives 88 × 22.
            Bitmap image = new Bitmap((int)Math.Ceiling((validateCode.Length * 12.5)), 22);            
            Graphics g = Graphics.FromImage(image);
            //random class
            Random random = new Random();

            g.Clear(Color.White);
            Pen pen = new Pen(Color.Silver);

            // Twenty-five silver lines are drawn before the text, so they sit beneath it.
            for (int i = 0; i < 25; i++)
            {
                int x1 = random.Next(image.Width);

                int x2 = random.Next(image.Width);

                int y1 = random.Next(image.Height);

                int y2 = random.Next(image.Height);
                
                g.DrawLine(pen, x1, y1, x2, y2);

            }

            //font setting
            Font font = new Font("Arial", 12, (FontStyle.Bold | FontStyle.Italic));

            //gradient settting
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Blue, Color.DarkRed, 1.2f, true);

            g.DrawString(validateCode, font, brush, 2, 2);

            for (int i = 0; i < 100; i++)
            {
                int x = random.Next(image.Width);

                int y = random.Next(image.Height);

                // Random.Next() is non-negative, so the packed ARGB value keeps alpha below 128.
                // These pixels are drawn after the text and overlay it.
                image.SetPixel(x, y, Color.FromArgb(random.Next()));
            }

            g.DrawRectangle(pen, 0, 0, image.Width - 1, image.Height - 1);

            // The Graphics, pen, font and brush are disposed. The returned Bitmap belongs to the
            // caller.
            pen.Dispose();
            font.Dispose();
            brush.Dispose();
            g.Dispose();

            //图片数据返回

            return image;
        }

        public static Bitmap CreateCalValidateCodeImage()
        {
            return GetRandomMath();
        }

        /// <summary>
        /// 保存为validateCodeFilePath指定的路径
        /// </summary>
        public static bool CreateValidateCodeImage(string validateCode, string validateCodeFilePath)
        {
            // Draws the same image as the overload above but saves it as a GIF instead of
            // returning it. It returns false for an empty code or on any exception, and the
            // finally block disposes both the Graphics and the Bitmap on every path.
            if (validateCode == null || validateCode.Trim() == string.Empty)
            {
                return false;
            }

            Bitmap image = new Bitmap((int)Math.Ceiling((validateCode.Length*12.5)), 22);
            Graphics g = Graphics.FromImage(image);

            try
            {
                //生成随机生成器
                Random random = new Random();

                //背景色
                g.Clear(Color.White);
                Pen pen = new Pen(Color.Silver);

                //画图片的背景噪音线
                for (int i = 0; i < 25; i++)
                {
                    int x1 = random.Next(image.Width);

                    int x2 = random.Next(image.Width);

                    int y1 = random.Next(image.Height);

                    int y2 = random.Next(image.Height);

                    g.DrawLine(pen, x1, y1, x2, y2);

                }

                //验证码字体以及样式

                Font font = new Font("Arial", 12, (FontStyle.Bold | FontStyle.Italic));
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Blue, Color.DarkRed, 1.2f, true);


                g.DrawString(validateCode, font, brush, 2, 2);
                //图片上噪点
                for (int i = 0; i < 100; i++)
                {
                    int x = random.Next(image.Width);

                    int y = random.Next(image.Height);

                    image.SetPixel(x, y, Color.FromArgb(random.Next()));
                }

                //图片边线
                g.DrawRectangle(pen, 0, 0, image.Width - 1, image.Height - 1);
                pen.Dispose();
                font.Dispose();
                brush.Dispose();

                // A failure to write the file is caught below and reported as false.
                image.Save(validateCodeFilePath, System.Drawing.Imaging.ImageFormat.Gif);

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {

                g.Dispose();
                image.Dispose();
            }

        }

        private static Bitmap GetRandomMath()
        {
            Bitmap image;
            //随机生成数字1
            Random rd = new Random();
            // Next(5, 20) excludes 20, so both operands are 5 to 19.
            int number1 = rd.Next(5, 20);

            //随机生成数字2
            int number2 = rd.Next(5, 20);

            //随机生成运算符号
            string op = GetOp();

            switch (op)
            { 
                case "+":
                    image = CreateValidateCodeImage(number1 + " + " + number2);
                    System.Web.HttpContext.Current.Session[SessionName.ValiCalResultSessionName] = number1 + number2;
                    break;
                case "-":
                    image = CreateValidateCodeImage(number1 + " - " + number2);
                    // Subtraction can go negative. For example, 7 - 12 stores −5, and "7 - 12" is
                    // the text drawn.
                    System.Web.HttpContext.Current.Session[SessionName.ValiCalResultSessionName] = number1 - number2;
                    break;
                // GetOp returns only "-" or "+", and any other value would fall back to addition.
                default:
                    image = CreateValidateCodeImage(number1 + " + " + number2);
                    System.Web.HttpContext.Current.Session[SessionName.ValiCalResultSessionName] = number1 + number2;
                    break;
            }

            return image;
        }

        private static string GetOp()
        {
            string[] arr = {"-","+"};
            Random rd = new Random();
            // Next(0, 2) yields 0 or 1, so each operator is picked with equal chance.
            return arr[rd.Next(0,2)];
        }
    }
}
