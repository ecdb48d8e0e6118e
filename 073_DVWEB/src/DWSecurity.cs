using System;
using System.Text;
using System.Web;
using System.Drawing;
using System.Security.Cryptography;
using DVWEB;

public sealed class DWSecurity
{
    /// <summary>
    /// Kind of Character.
    /// </summary>
    enum kindOfCharacter
    {
        LOWER_CASE,
        UPPER_CASE,
        NUMBER,
        SYMBOL
    }

    /// <summary>
    /// Generate a code for authentication.
    /// </summary>
    /// <param name="length"></param>
    /// <returns></returns>
    public static string GenererateStrongCode(int length)
    {
        StringBuilder sb = new StringBuilder();

        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];

            for (int i = 0; i < length; i++)
            {
                rng.GetBytes(buffer);
                uint r = BitConverter.ToUInt32(buffer, 0);
                // Modulo reduction over the character set; a 32-bit draw keeps the bias small for
                // short sets. An empty set falls back to index 0, which then throws.
                int index = Global.CheckCodeCharSet.Length > 0 ? (int)(r % (uint)Global.CheckCodeCharSet.Length) : 0;
                sb.Append(Global.CheckCodeCharSet[index]);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Add a space between each character.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private static string AddSpaces(string s)
    {
        // Spreads characters for readability, for example "ab1" becomes "a b 1". Needs at least
        // one character, since s[i] is read after the loop.
        StringBuilder sb = new StringBuilder();

        int i;
        for (i = 0; i < s.Length - 1; i++)
        {
            sb.Append(s[i]);
            sb.Append(' ');
        }
        sb.Append(s[i]);

        return sb.ToString();
    }

    /// <summary>
    /// Generate the security image code.
    /// </summary>
    /// <param name="Response"></param>
    public static void GenerateSecurityCode(HttpResponse Response)
    {
        // Generate random authentication code.
        string CheckCode = GenererateStrongCode(Global.CheckCodeLength);

        // Save the code between a cookie.
        DWCookie.CheckCode = CheckCode;
        // The cookie holds the code without spaces, so only the drawn text is spaced.
        CheckCode = AddSpaces(CheckCode);

        // Create an object for code presentation.
        Font format = new Font(Global.CheckCodeFont, Global.CheckCodeFontSize);

        // Create a text brush.
        SolidBrush brush = new SolidBrush(Color.Black);

        // The source canvas is fixed at 200 by 50; text measured larger than that is sampled
        // outside the canvas and GetPixel throws.
        int width = 200;
        int height = 50;

        // Create empty image.
        Bitmap bmp = new Bitmap(width, height);

        // Create Graph object. All objects depend on it.
        Graphics graph = Graphics.FromImage(bmp);

        graph.Clear(Color.White);

        // Detect the auth code width and height.
        SizeF size = graph.MeasureString(CheckCode, format);

        // Write the code in the empty image.
        graph.DrawString(CheckCode, format, brush, 0, 0);

        // With delta1 at 0 there is no horizontal shift; only the vertical sine wave of amplitude
        // 5 applies.
        double delta1 = 0; //空间变幅，横向偏移量
        double delta2 = 5; //空间变幅，纵向偏移量
        double waveLength1 = 1; //空间频率
        double waveLength2 = 15; //空间频率

        //文字变形算法，公式如下：
        // 
        // X=x+sin(y/m)*A1+A2
        // Y=y+sin(x/n)*B1+B2
        // 
        // A1, A2, B1, B2为变形系数
        // X, Y为变换后坐标
        // x, y为原始坐标
        // 
        // 文字中的颜色是由原来图像点直接导过来的，没有对色素进行处理

        //建立图像缓冲区
        int bmpWidth = (int)(size.Width + delta1 * 2 + 2);
        // The padding of delta2 times 2 plus 2 keeps the shifted pixels in range, since the
        // vertical offset spans 0 to 10.
        int bmpHeight = (int)(size.Height + delta2 * 2 + 2);
        Bitmap dest = new Bitmap(bmpWidth, bmpHeight);
        Graphics destGraph = Graphics.FromImage(dest);
        destGraph.Clear(Color.White);

        // Each source pixel is moved down by 5 plus 5 times sin(x divided by 15), so the text
        // waves with a period of about 94 pixels.
        for (double x1 = 0; x1 < size.Width; x1++)
        {
            for (double y1 = 0; y1 < size.Height; y1++)
            {
                //计算采样点的X, Y偏移量
                double wave1 = System.Math.Sin(y1 / waveLength1) * delta1 + delta1;
                double wave2 = System.Math.Sin(x1 / waveLength2) * delta2 + delta2;

                dest.SetPixel((int)(x1 + wave1), (int)(y1 + wave2), bmp.GetPixel((int)x1, (int)y1));
            }
        }

        // Save the image in a memory stream.
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        dest.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

        // Send content to client.
        Response.Clear();
        // Encoded as JPEG above, but labeled image/jpg.
        Response.ContentType = "image/jpg";
        ms.WriteTo(Response.OutputStream);

        ms.Dispose();
        destGraph.Dispose();
        dest.Dispose();
        graph.Dispose();
        bmp.Dispose();
        brush.Dispose();
        format.Dispose();
    }
}
