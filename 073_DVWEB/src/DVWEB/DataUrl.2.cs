/*
 * Parses and builds data URLs. Text is split with one regex. A bitmap, saved as PNG, or bytes with
 * a MIME type are stored as base64. GetBytes decodes Data, and GetBitmap keeps a memory stream
 * open behind the returned bitmap until the next GetBitmap call or Dispose.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;

namespace DVWEB
{
    public class DataUrl : IDisposable
    {
        /// <summary>
        /// Named groups capture the media type, type, subtype, at most one attr=value pair, an
        /// optional base64 flag and the data after the comma.
        /// </summary>
        static Regex _dataurlre = new Regex(@"data:(?<mediatype>(?<type>.+)/(?<subtype>.+?)(?:;(?<attr>[^=;]+)=(?<val>[^=;]*))?)(?:;(?<base64>base64))?,(?<data>.+)", RegexOptions.Compiled);
        public string Type { get; private set; }
        public string SubType { get; private set; }
        public string MimeType { get { return Type + "/" + SubType; } }
        public string MediaType { get; private set; }
        public bool Base64 { get; private set; }
        public string Data { get; private set; }
        /// <summary>
        /// The comparison is exact, so only a lowercase "image" counts.
        /// </summary>
        public bool IsImage { get { return "image" == Type; } }
        MemoryStream _dataStream;

        /// <summary>
        /// A failed match throws ArgumentException. TryParseDataUrl checks the match first to avoid
        /// this.
        /// </summary>
        private DataUrl(Match match)
        {
            if (match.Success)
            {
                Type = match.Groups["type"].Value;
                SubType = match.Groups["subtype"].Value;
                MediaType = match.Groups["mediatype"].Value;
                Base64 = match.Groups["base64"].Success;
                Data = match.Groups["data"].Value;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public DataUrl(string data) : this(_dataurlre.Match(data)) { }

        /// <summary>
        /// MediaType becomes just type/subtype, so URLs built from binary data carry no attribute
        /// and are always base64.
        /// </summary>
        private void Initialize(byte[] data, string type, string subtype)
        {
            Type = type;
            SubType = subtype;
            MediaType = MimeType;
            Base64 = true;
            Data = Convert.ToBase64String(data);
        }

        public DataUrl(Bitmap image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                Initialize(stream.ToArray(), "image", "png");
            }
        }

        public DataUrl(byte[] data, string mimeType)
        {
            // "image/png" is accepted, while "png" or "a/b/c" throws.
            string[] tokens = mimeType.Split('/');
            if (tokens.Length != 2)
            {
                throw new ArgumentException();
            }
            Initialize(data, tokens[0], tokens[1]);
        }

        public static bool TryParseDataUrl(string data, out DataUrl dataUrl)
        {
            Match match = _dataurlre.Match(data);
            if (match.Success)
            {
                dataUrl = new DataUrl(match);
                return true;
            }
            dataUrl = null;
            return false;
        }

        private void CloseStream()
        {
            if (_dataStream != null)
            {
                _dataStream.Close();
                _dataStream = null;
            }
        }

        public byte[] GetBytes()
        {
            return Convert.FromBase64String(Data);
        }

        public Bitmap GetBitmap()
        {
            // Closing the previous stream means a bitmap from an earlier call must no longer be
            // used. The new stream stays open because the Bitmap reads from it.
            CloseStream();
            byte[] buffer = GetBytes();
            _dataStream = new MemoryStream(buffer);
            return new Bitmap(_dataStream);
        }

        /// <summary>
        /// For example, bytes with "image/png" give "data:image/png;base64," followed by the
        /// encoded bytes.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("data:");
            str.Append(MediaType);
            if (Base64)
            {
                str.Append(";base64");
            }
            str.Append(",");
            str.Append(Data);
            return str.ToString();
        }

        public void Dispose()
        {
            CloseStream();
        }
    }
}
