using System.Data.Common;
using System.IO.Compression;
using ZalviRo.Core;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.IO
{
    /// <summary>
    /// Hands one CSV file (or a stream given instead) to an upload. Several providers are read as
    /// one stream, one load job: the load skips the first provider's header row, so every later
    /// provider (InitExtraParameters set) leaves its own first row out. Each part ends with a line
    /// break, so the next one starts on a line of its own.
    /// </summary>
    public class UploadStreamProvider : ZalviRo.dordelix.IO.Streams.IStreamProvider, IStreamProviderNotifications
    {
        private readonly string filePath;
        private readonly bool readOnly;
        private readonly System.IO.FileShare fileShare;
        private readonly bool releaseStreamFlag;
        private System.IO.Stream stream;

        public UploadStreamProvider(string filePath, System.IO.Stream stream = null, bool readOnly = true, System.IO.FileShare fileShare = System.IO.FileShare.Read, bool releaseStreamFlag = true)
        {
            this.filePath = filePath;
            this.stream = stream;
            this.readOnly = readOnly;
            this.fileShare = fileShare;
            this.releaseStreamFlag = releaseStreamFlag;
        }

        /// <summary>
        /// Set for every part after the first: its first row (the header) is left out.
        /// </summary>
        public bool InitExtraParameters { get; set; }

        /// <summary>
        /// The part number the upload gave this provider.
        /// </summary>
        public int PartNumber { get; private set; }

        public System.IO.Stream GetStream()
        {
            if (stream == null)
                stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, readOnly ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite, fileShare);
            var data = new System.IO.MemoryStream();
            stream.CopyTo(data);
            byte[] bytes = data.ToArray();
            int start = 0;
            if (InitExtraParameters)
            {
                while (start < bytes.Length && bytes[start] != (byte)'\n') start++;
                if (start < bytes.Length) start++;
            }
            var part = new System.IO.MemoryStream();
            part.Write(bytes, start, bytes.Length - start);
            if (part.Length > 0 && bytes[bytes.Length - 1] != (byte)'\n') part.WriteByte((byte)'\n');
            part.Position = 0;
            return part;
        }

        public void Notify(StreamProviderNotifications notification, object data)
        {
            if (notification == StreamProviderNotifications.StreamPartNumber) PartNumber = (int)data;
        }

        /// <summary>
        /// Closes the file (or the stream given) unless told not to; may be called more than once.
        /// </summary>
        public void Dispose()
        {
            if (stream != null && releaseStreamFlag) stream.Dispose();
            stream = null;
        }
    }
}
