/*
 * Feeds the reworker from a TextReader and writes its output to a Stream through a StreamWriter
 * created by Go.
 */
using System.IO;

namespace ZalviRo.Web.Services.Client.Sap
{
	internal class SAPR3XmlReworkerFromTextReaderToStream : SAPR3XmlReworker
	{
		private TextReader trInput;

		private Stream streamOutput;
		private StreamWriter streamWriter;

		public SAPR3XmlReworkerFromTextReaderToStream(TextReader tr, Stream streamOutput)
		{
			trInput = tr;
			this.streamOutput = streamOutput;
		}

		/// <summary>
		/// The writer must exist before base.Go writes; Flush empties its buffer into streamOutput
		/// without closing that stream.
		/// </summary>
		public new void Go()
		{
			streamWriter = new StreamWriter(streamOutput);
			base.Go();
			streamWriter.Flush();
		}

		protected override char getChar() => (char)trInput.Read();
		protected override void writeChar(char c)
		{
			streamWriter.Write(c);
		}
		protected override void writeString(string s)
		{
			streamWriter.Write(s);
		}
	}
}
