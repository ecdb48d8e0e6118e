using ZalviRo.Core.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace ZalviRo.TabularData.Caching.Data.Infrastructure
{
    /// <summary>
    /// Writes rows as gzip-compressed JSON of the form {"rows":[[v1,v2,...],...]} to a
    /// MemoryStream.
    /// </summary>
    internal class MemoryDataRowWriter : IDisposable
    {
        private MemoryStream _ms;
        private NonClosingStream _nonClosingStream;
        private GZipStream _tinyStream;
        private StreamWriter _sw;
        private JsonWriter _writer;
        private int _count;
        private bool _disposed = false;

        // when the MemoryStream is disposed, the content is removed. This is wy we use nonClosingStream.
        public MemoryDataRowWriter()
        {
            _ms = new MemoryStream();
            _nonClosingStream = new NonClosingStream(_ms);
            // The gzip stream closes the stream beneath it. The NonClosingStream wrapper keeps the
            // MemoryStream open, so its content survives Close.
            _tinyStream = new GZipStream(_nonClosingStream, CompressionMode.Compress);
            _sw = new StreamWriter(_tinyStream);
            _writer = new JsonTextWriter(_sw);

            _writer.WriteStartObject();
            _writer.WritePropertyName("rows");
            _writer.WriteStartArray();

            _count = 0;
        }

        /// <summary>
        /// Writes values in column order. Null and DBNull are both written as JSON null.
        /// </summary>
        public void Write(DataRow row)
        {
            _count++;

            _writer.WriteStartArray();

            foreach (var item in row.ItemArray)
            {
                if (item != null && DBNull.Value != item)
                {
                    // Decimals are written as invariant-culture strings, so they read back as
                    // strings. The DataRow column type then has to convert them.
                    if (item is decimal)
                        _writer.WriteValue(((decimal)item).ToString(CultureInfo.InvariantCulture));
                    else
                        _writer.WriteValue(item);
                }
                else
                    _writer.WriteNull();
            }

            _writer.WriteEndArray();
        }

        /// <summary>
        /// Ends the JSON, then flushes and closes from the top writer down, so the gzip footer is
        /// written before the stream is returned. Calling it a second time fails.
        /// </summary>
        public MemoryStream Close()
        {
            _writer.WriteEndArray();
            _writer.WriteEndObject();

            _writer.Flush();
            _sw.Flush();
            _tinyStream.Flush();
            _nonClosingStream.Flush();

            _writer.Close();
            _sw.Close();
            _tinyStream.Close();
            _nonClosingStream.Close();

            _ms.Seek(0, SeekOrigin.Begin);
            // Trims the buffer to the bytes written. For example, 70 KB of data in a 128 KB buffer
            // shrinks to 70 KB.
            _ms.Capacity = (int)_ms.Length;

            return _ms;
        }

        public static MemoryStream Write(IEnumerable<DataRow> rows)
        {
            using (MemoryDataRowWriter mdataStreamWriter = new MemoryDataRowWriter())
            {
                foreach (var row in rows)
                    mdataStreamWriter.Write(row);

                return mdataStreamWriter.Close();
            }
        }

        /// <summary>
        /// Lazy reader. The stream stays in use until the enumeration ends, and the column count
        /// must match the table schema.
        /// </summary>
        public static IEnumerable<DataRow> GetRows(Stream ms, DataTable dt)
        {
            // Before reading we must set the cursor at the beginning of the memory stream
            // previous call to write has moved it to the end.
            if (ms.CanSeek)
                ms.Seek(0, SeekOrigin.Begin);

            using (NonClosingStream nonClosingStream = new NonClosingStream(ms))
            {
                using (GZipStream tinyStream = new GZipStream(nonClosingStream, CompressionMode.Decompress))
                {
                    /*
                    In this version, rows are read when the result is enumated.
                    It would make sense that all rows are read at initialization
                    or at least in one bloc. However performance is better (retrieval of columns
                    from rows is twice longer) when we do that. It's clear that performance
                    issue is related to GZipStream behavior.
                    MemoryStream perfs are close to no decompression.
                    It would make sense to wait for DeflateStream to be defintively fixed
                    by Microsoft.
                    */

                    using (StreamReader sr = new StreamReader(tinyStream))
                    {
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            // These four reads skip the fixed header that the writer emits, and
                            // rely on its exact layout.
                            reader.Read(); // JsonToken.StartObject

                            reader.Read(); // JsonToken.PropertyName "rows"

                            reader.Read(); // JsonToken.StartArray

                            reader.Read(); // JsonToken.StartArray of the first row

                            while (reader.TokenType == JsonToken.StartArray)
                            {
                                var row = dt.NewRow();
                                reader.Read();
                                int index = 0;
                                while (reader.TokenType != JsonToken.EndArray)
                                {
                                    // A JSON null comes back as a null value and is stored as
                                    // DBNull.
                                    row[index++] = reader.Value ?? DBNull.Value;
                                    reader.Read();
                                };

                                yield return row;

                                // Moves to the next row's StartArray, or to the EndArray of the
                                // rows list, which ends the loop.
                                reader.Read();
                            }

                            reader.Read(); // JsonToken.EndObject
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (_writer != null) ((IDisposable)_writer).Dispose();
                if (_sw != null) _sw.Dispose();
                if (_tinyStream != null) _tinyStream.Dispose();
                if (_nonClosingStream != null) _nonClosingStream.Dispose();
            }
        }
    }
}
