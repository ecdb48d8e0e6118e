/*
 * Gives the OData library a response message backed by a stream, which defaults to an in-memory
 * one, with headers kept in a dictionary. Content type and status are fixed: GetHeader answers
 * only Content-Type, always with the Atom XML type, and the status is always 200. ToString rewinds
 * the stream and reads everything written so far, and StoreInFile saves that text to a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Net;

using DDIXLib;
using System.Xml.Serialization;
using ZalviRo.MS.OData.Metadata.Serialization;
using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.OData;
using Microsoft.Data.OData.Metadata;
using Microsoft.Data.Edm;

namespace ZalviRo.MS.OData.Data.Serialization
{
    #region ODataResponseMessage

    /// <summary>
    /// Implemention of IODataResponseMessage
    /// </summary>
    internal class ODataResponseMessage : IODataResponseMessage
    {
        private Stream _stream;
        private Dictionary<string, string> _definedHeaders = new Dictionary<string, string>();

        /// <summary>
        /// A read-only view of the same dictionary, so later SetHeader calls show through it.
        /// </summary>
        public IReadOnlyDictionary<string, string> DefinedHeaders
        {
            get
            {
                return _definedHeaders;
            }
        }

        public ODataResponseMessage(System.IO.Stream stream)
        {
            _stream = stream;
        }

        public ODataResponseMessage()
        {
            _stream = new MemoryStream();
        }

        public string GetHeader(string headerName)
        {
            // Headers stored through SetHeader are never consulted here, so even a Content-Type
            // set that way does not change this answer.
            if (headerName == "Content-Type")
            {
                return "application/atom+xml";
            }
            return null;
        }

        public System.IO.Stream GetStream()
        {
            return _stream;
        }

        public IEnumerable<KeyValuePair<string, string>> Headers
        {
            get
            {
                foreach(var kvp in _definedHeaders)
                {
                    yield return kvp;
                }
            }
        }

        public void SetHeader(string headerName, string headerValue)
        {
            // Setting a name again replaces its earlier value instead of adding a second entry.
            _definedHeaders[headerName] = headerValue; 
        }

        public int StatusCode
        {
            get
            {
                return (int)HttpStatusCode.OK;
            }

            set
            {
                throw new NotSupportedException("the StatusCode property is read-only in " + this.GetType().ToString());
            }
        }

        public void StoreInFile(string filePath)
        {
            var x = ToString();
            // StreamWriter overwrites any existing file at this path.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(x);
            }
        }

        public override string ToString()
        {
            // Rewinding needs a seekable stream. The reader is not disposed, so the stream stays
            // open for further writes or reads.
            _stream.Position = 0;
            var reader = new StreamReader(_stream);
            var content = reader.ReadToEnd();
            return content;
        }

    }
    #endregion
}
