/*
 * Reworks one Stream into another by wrapping the input in a StreamReader for the TextReader-based
 * version.
 */
using System.IO;

namespace ZalviRo.Web.Services.Client.Sap
{
	internal class SAPR3XmlReworkerFromStreamToStream : SAPR3XmlReworkerFromTextReaderToStream
	{
		public SAPR3XmlReworkerFromStreamToStream(Stream inputStream, Stream streamOutput) : base
			(new StreamReader(inputStream), streamOutput)
		{ }
	}
}
