/*
 * Defines the COM-visible gzip contract that GZipStreamX implements: OpenFile picks compress or
 * decompress mode, ReadInFile or WriteInFile use that stream until CloseFile, and Compress and
 * Decompress handle whole arrays.
 */
using System;
using System.IO.Packaging;
using System.Runtime.InteropServices;

namespace Zalviro.IO.Compression
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IGZipStream
    {
        [System.Runtime.InteropServices.ComVisible(true)]
        void OpenFile(String filename, bool bCompressMode);

        [System.Runtime.InteropServices.ComVisible(true)]
        void CloseFile();

        /// <summary>
        /// GZipStreamX fills buffer from index zero and returns the number of bytes read, which is
        /// zero once the stream ends.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        int ReadInFile(ref byte[] buffer, int count);

        [System.Runtime.InteropServices.ComVisible(true)]
        void WriteInFile(byte[] buffer);

        [System.Runtime.InteropServices.ComVisible(true)]
        byte[] Compress(byte[] buffer);

        [System.Runtime.InteropServices.ComVisible(true)]
        byte[] Decompress(byte[] buffer);

    }
}
