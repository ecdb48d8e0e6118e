/*
 * Represents a data URL, data:[mediatype][;base64],data, as parsed parts. It is built either by
 * matching text against one regex or from raw bytes or a Bitmap, which are stored base64-encoded
 * under the given MIME type or PNG. GetBytes decodes the payload, GetBitmap wraps it in a
 * MemoryStream held in a field, ToString reassembles the URL, and Dispose closes that stream.
 */
namespace DVWEB
{
  using System;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Text;
  using System.Text.RegularExpressions;

  public class DataUrl : IDisposable
  {
    private MemoryStream _dataStream;

    public string Type { get; private set; }
    public string SubType { get; private set; }
    public string MimeType
    {
      get { return Type + "/" + SubType; }
    }
    public string MediaType { get; private set; }
    public bool Base64 { get; private set; }
    public string Data { get; private set; }

    public bool IsImage
    {
      get { return "image" == Type; }
    }

    /// <summary>
    /// A failed match throws ArgumentException, which TryParseDataUrl avoids by checking Success
    /// first; the attr and val groups are not stored and survive only inside MediaType.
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

    public DataUrl(string data)
        : this(_dataurlre.Match(data))
    {
    }

    /// <summary>
    /// Shared by the byte and Bitmap constructors: MediaType is just the MIME type with no
    /// attributes, and the payload is base64-encoded.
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

    /// <summary>
    /// mimeType must contain exactly one slash, e.g. "image/png"; "png" or "a/b/c" throw
    /// ArgumentException.
    /// </summary>
    public DataUrl(byte[] data, string mimeType)
    {
      var mimeSplit = mimeType.Split('/');
      if (mimeSplit.Length != 2)
        throw new ArgumentException();

      Initialize(data, mimeSplit[0], mimeSplit[1]);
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

    /// <summary>
    /// The pattern is not anchored, so "data:" may appear anywhere in the text. For
    /// "data:image/png;base64,AAAA" it yields type "image", subtype "png", mediatype "image/png",
    /// base64 present and data "AAAA"; at most one name=value attribute is recognised, and data
    /// must be non-empty.
    /// </summary>
    private static Regex _dataurlre = new Regex(
        @"data:(?<mediatype>(?<type>.+)/(?<subtype>.+?)(?:;(?<attr>[^=;]+)=(?<val>[^=;]*))?)(?:;(?<base64>base64))?,(?<data>.+)",
        RegexOptions.Compiled);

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
      return Convert.FromBase64String(this.Data);
    }

    /// <summary>
    /// A Bitmap needs its source stream open for its lifetime, so the stream is kept in
    /// _dataStream. A later GetBitmap or Dispose closes it, after which bitmaps returned earlier by
    /// this instance should not be used.
    /// </summary>
    public Bitmap GetBitmap()
    {
      CloseStream();
      byte[] bytes = GetBytes();
      _dataStream = new MemoryStream(bytes);
      return new Bitmap(_dataStream);
    }

    /// <summary>
    /// Emits MediaType, so a parsed URL keeps its attribute, e.g. "text/plain;charset=utf-8"; a URL
    /// built from bytes always gets ";base64".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("data:");
      sb.Append(MediaType);
      if (Base64)
        sb.Append(";base64");
      sb.Append(",");
      sb.Append(Data);
      return sb.ToString();
    }

    public void Dispose()
    {
      CloseStream();
    }
  }
}
