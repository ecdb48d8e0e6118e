using System.IO;
using System.Text;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	/// <summary>
	/// A StringWriter that says UTF-8, so an XmlWriter over it writes encoding="utf-8" in the declaration
	/// (a plain StringWriter says UTF-16).
	/// </summary>
	public class Utf8StringWriter : StringWriter
	{
		public override Encoding Encoding
		{
			get { return Encoding.UTF8; }
		}
	}
}
