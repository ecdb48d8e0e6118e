/*
 * Makes a random check code, stores it in a cookie and streams it to the HTTP response as a JPEG
 * picture. GenererateStrongCode draws characters from Global.CheckCodeCharSet with a cryptographic
 * generator. GenerateSecurityCode spaces the code out, draws it on a scratch bitmap, then copies
 * every pixel onto a second, taller bitmap with a vertical sine shift before encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;

using System.Data;

using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI.WebControls;

using Zalviro;
using Zalviro.Data;

namespace DVWEB
{
	public sealed class DWSecurity
	{
		enum kindOfCharacter { LOWER_CASE, UPPER_CASE, NUMBER, SYMBOL };

		public static string GenererateStrongCode(int length)
		{
			var builder = new StringBuilder();
			using (var rng = RandomNumberGenerator.Create())
			{
				var buffer = new byte[4];
				for (int i = 0; i < length; i++)
				{
					rng.GetBytes(buffer);
					// Four random bytes become an unsigned integer, and the remainder by the
					// charset length picks the index; with a 10-character set, 1234567 gives index
					// 7.
					builder.Append(Global.CheckCodeCharSet[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)Global.CheckCodeCharSet.Length)]);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Puts one space between characters, so "A1b" becomes "A 1 b"; the last character is
		/// appended after the loop so no trailing space is added.
		/// </summary>
		private static string AddSpaces(string s)
		{
			var builder = new StringBuilder();
			int i = 0;
			for (; i < s.Length - 1; i++)
			{
				builder.Append(s[i]);
				builder.Append(' ');
			}
			builder.Append(s[i]);

			return builder.ToString();
		}

		public static void GenerateSecurityCode(HttpResponse Response)
		{
			string code = GenererateStrongCode(Global.CheckCodeLength);

			// The code is saved to the cookie before drawing, so a later request can compare user
			// input against it.
			DWCookie.CheckCode = code;

			string codeWithSpaces = AddSpaces(code);

			Font font = new Font(Global.CheckCodeFont, Global.CheckCodeFontSize);
			SolidBrush brush = new SolidBrush(Color.Black);

			int imageWidth = 200;
			int imageHeight = 50;

			Bitmap b1 = new Bitmap(imageWidth, imageHeight);
			Graphics g = Graphics.FromImage(b1);
			g.Clear(Color.White);

			SizeF ss = g.MeasureString(codeWithSpaces, font);
			g.DrawString(codeWithSpaces, font, brush, 0, 0);
			g.Dispose();

			double distortionBaseX = 0;
			double distortionBaseY = 5;
			double distortionFactorY = 1;
			double distortionFactorX = 15;

			// With distortionBaseX at 0 the width gains only 2 pixels; the height gains 2*5+2 =
			// 12, room for the downward shift of up to 10 pixels.
			int width = (int)(ss.Width + distortionBaseX * 2 + 2);
			int height = (int)(ss.Height + distortionBaseY * 2 + 2);

			Bitmap b = new Bitmap(width, height);
			using (Graphics gb = Graphics.FromImage(b)) gb.Clear(Color.White);

			for (double dx = 0; dx < ss.Width; dx++)
			{
				for (double dy = 0; dy < ss.Height; dy++)
				{
					// distortedX is always 0 here, so columns stay put; distortedY swings between
					// 0 and 10 along x, one full wave about every 94 pixels (2π*15).
					double distortedX = (System.Math.Sin(dy / distortionFactorY) * distortionBaseX) + distortionBaseX;
					double distortedY = (System.Math.Sin(dx / distortionFactorX) * distortionBaseY) + distortionBaseY;

					b.SetPixel((int)(dx + distortedX), (int)(dy + distortedY), b1.GetPixel((int)dx, (int)dy));
				}
			}

			b1.Dispose();

			// OUTPUT
			MemoryStream ms = new MemoryStream();
			b.Save(ms, ImageFormat.Jpeg);
			b.Dispose();

			Response.Clear();
			Response.ContentType = "image/jpg";
			ms.WriteTo(Response.OutputStream);
		}
	}
}
