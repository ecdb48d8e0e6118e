using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using System.Linq;

namespace Zalviro.IO.Compression
{
    // ######################
    // ###   GZipStreamX  ###
    // ######################

    /// <FriendlyName>
    /// GZipStreamX Class
    /// </FriendlyName>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3CA6E97F-35DA-4ABC-8BDC-295D9F62177A")]
    public class GZipStreamX : IGZipStream
    {
        // class members
        protected GZipStream m_GZipStream = null;
        /// <summary>
        /// This field is never read or written by the methods of this class.
        /// </summary>
        protected int m_offset = 0;

        /// <summary>
        ///  Opens a file stream with the main sink for manipulation for the GZipStream.
        /// </summary>
        /// <param name="filename">The file path for the sink for the GZipStream</param>
        /// <param name="bCompressMode">Reposenses for Compression or Decompression of the stream.
        ///  TRUE indicates for compression  FALSE indicates for decompression </param>
        public void OpenFile(String filename, bool bCompressMode)
        {
            // OpenOrCreate does not truncate an existing file, so compress mode empties it first
            // to keep stale trailing bytes from following the new gzip data.
            FileStream fs = File.Open(filename, FileMode.OpenOrCreate);
            if (bCompressMode == true)
                fs.SetLength(0);
            // The mode is fixed for the life of the stream; reading a compress-mode stream or
            // writing a decompress-mode one throws from GZipStream.
            if (bCompressMode == true)
                m_GZipStream = new GZipStream(fs, CompressionMode.Compress);
            else
                m_GZipStream = new GZipStream(fs, CompressionMode.Decompress);
        }

        /// <summary>
        /// Closes the main sink for the GZipStream and releases resources
        /// </summary>
        public void CloseFile()
        {
            // Closing the GZipStream also closes the FileStream opened in OpenFile and, in
            // compress mode, flushes the gzip footer. Calling this twice, or before OpenFile,
            // fails on the null field.
            m_GZipStream.Close();
            m_GZipStream = null;
        }

        /// <summary>
        /// Reads up to count decompressed bytes into the start of buffer and returns how many were
        /// read, 0 at end of stream. The buffer must already hold at least count bytes.
        /// </summary>
        public int ReadInFile(ref byte[] buffer, int count)
        {
            if (m_GZipStream == null)
                throw new ArgumentNullException("filestream");

            // Read can return fewer than count bytes before the end, so callers loop until it
            // returns 0.
            return m_GZipStream.Read(buffer, 0, count);
        }

        public void WriteInFile(byte[] buffer)
        {
            if  (m_GZipStream == null)
                throw new ArgumentNullException("filestream");

            // Writes the whole buffer; a null buffer throws before anything is written.
            m_GZipStream.Write(buffer, 0, buffer.Count<byte>());
        }

        // See : http://stackoverflow.com/questions/7343465/compression-decompression-string-with-c-sharp

        // *****************************Note: *****************************
        // This will not work with C# 3.5.  Replace all instances of
        // (TInput Object).CopyTo(TOutput);
        // with
        // CopyStream(TInput Object, TOutput);
        public byte[] Compress(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream();

            try
            {
                // The GZipStream must be disposed before ms.ToArray so the final block and footer
                // are flushed into ms; reading ms inside this block would give truncated output.
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    using (MemoryStream msi = new MemoryStream(buffer))
                    {
                        msi.CopyTo(zip);
                    }
                }

                // ToArray still works after the GZipStream has closed ms, which is why it sits
                // outside the using block.
                return ms.ToArray();
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }

        /// <summary>
        /// Input must be a complete gzip stream; truncated or non-gzip data throws
        /// InvalidDataException during CopyTo.
        /// </summary>
        public byte[] Decompress(byte[] buffer)
        {
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using (MemoryStream msi = new MemoryStream())
                    {
                        zip.CopyTo(msi);

                        return msi.ToArray();
                    }
                }
            }
        }

    }
}
