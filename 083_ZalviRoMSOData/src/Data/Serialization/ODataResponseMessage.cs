using Microsoft.Data.OData;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalviRo.MS.OData.Data.Serialization
{
    /// <summary>
    /// A simple implementation of a response message that allows a user of 
    /// an <see cref="ODataMessageWriter"/> to pass in a stream to write 
    /// the payload of the OData message into.
    /// </summary>
    internal class ODataResponseMessage : IODataResponseMessage
    {
        /// <summary>
        /// A dictionary containing the headers added by the user of this class.
        /// </summary>
        private Dictionary<string, string> _definedHeaders = new Dictionary<string, string>();

        /// <summary>
        /// The stream to which the response message is written.
        /// </summary>
        private Stream _stream;

        /// <summary>
        /// The headers defined so far on this response message, as a read-only dictionary.
        /// </summary>
        public IReadOnlyDictionary<string, string> DefinedHeaders
        {
            get
            {
                // Returns the live dictionary, so headers set later are visible through it.
                return _definedHeaders;
            }
        }

        /// <summary>
        /// The headers defined so far on this response message.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Headers
        {
            get
            {
                // Enumerates the live dictionary, so calling SetHeader while this is being
                // enumerated throws InvalidOperationException.
                foreach (KeyValuePair<string, string> header in _definedHeaders)
                {
                    yield return header;
                }
            }
        }
        /// <summary>
        /// Constructs a new <see cref="ODataResponseMessage"/>.
        /// </summary>
        /// <param name="stream">The stream to use for this response message.</param>
        public ODataResponseMessage(Stream stream)
        {
            _stream = stream;
        }
        /// <summary>
        /// Constructs a new <see cref="ODataResponseMessage"/> backed by a memory stream.
        /// </summary>
        public ODataResponseMessage()
        {
            // A memory stream keeps the payload readable afterwards by ToString and StoreInFile.
            _stream = new MemoryStream();
        }

        /// <summary>
        /// Gets the value of a header on this response message.
        /// </summary>
        /// <param name="headerName">The name of the header.</param>
        /// <returns>The value of the header with the specified <paramref name="headerName"/>.</returns>
        public string GetHeader(string headerName)
        {
            // Only Content-Type is answered, and always as Atom; values stored through SetHeader
            // are never returned here, so a writer that asks for the content type is told Atom
            // whatever was set.
            if (headerName == "Content-Type")
            {
                return "application/atom+xml";
            }

            return null;
        }

        /// <summary>
        /// Gets the message payload stream.
        /// </summary>
        /// <returns>The stream that represents the message payload.</returns>
        public Stream GetStream()
        {
            return _stream;
        }

        /// <summary>
        /// Sets the value of a header on this response message.
        /// </summary>
        /// <param name="headerName">The name of the header to set the value for.</param>
        /// <param name="headerValue">The value of the header.</param>
        public void SetHeader(string headerName, string headerValue)
        {
            // Setting the same name again replaces the earlier value.
            _definedHeaders[headerName] = headerValue;
        }

        /// <summary>
        /// Gets the status code of this response message.
        /// </summary>
        /// <remarks>
        /// The status code is always 200; setting it is not supported.
        /// </remarks>
        public int StatusCode
        {
            get
            {
                return 200;
            }
            set
            {
                throw new NotSupportedException("the StatusCode property is read-only in " + typeof(ODataResponseMessage) + "".Replace("Proxy", ""));
            }
        }

        /// <summary>
        /// Store the xml in a file.
        /// </summary>
        /// <param name="filePath">Full path for the generated file</param>
        public void StoreInFile(string filePath)
        {
            var xmlContent = this.ToString();

            // Creates the file, or overwrites an existing one, and writes it as UTF-8.
            using (StreamWriter outputFile = new StreamWriter(filePath))
            {
                outputFile.Write(xmlContent);
            }
        }

        public override string ToString()
        {
            // Rewinds so the whole payload is read, which needs a seekable stream. The reader is
            // not disposed, so the stream stays open, and its position is left at the end.
            _stream.Position = 0;

            return new StreamReader(_stream).ReadToEnd();
        }
    }
}
