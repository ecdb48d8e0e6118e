/*
 * GZipStream that counts the bytes each Read returns and throws InvalidDataException once the
 * running total exceeds the limit given to the constructor, bounding how much a decompressing
 * reader can pull out of a small compressed input.
 */
using System.IO;
using System.IO.Compression;

namespace ZalviRo.Core.IO.Compression
{
	/// <summary>
	/// https://www.blackhat.com/docs/us-15/materials/us-15-Anarcia-Bypassing-GZIP-Size-Restrictions-To-Catch-All-Evil.pdf
	/// </summary>
	public class GZipStreamWithMaxDecompressedSize : GZipStream
	{
		// --------------------------------------------------
		int _maxDecompressedSize;
		/// <summary>
		/// Running total over the stream's whole life; it is never reset.
		/// </summary>
		int _bytesRead = 0;

		// --------------------------------------------------
		public GZipStreamWithMaxDecompressedSize(int maxDecompressedSize, Stream stream, CompressionLevel compressionLevel) : base(stream, compressionLevel)
		{
			// Only Read is overridden, so writes in compress mode are not counted.
			_maxDecompressedSize = maxDecompressedSize;
		}

		// --------------------------------------------------
		public GZipStreamWithMaxDecompressedSize(int maxDecompressedSize, Stream stream, CompressionMode mode) : base(stream, mode)
		{
			_maxDecompressedSize = maxDecompressedSize;
		}

		// --------------------------------------------------
		public GZipStreamWithMaxDecompressedSize(int maxDecompressedSize, Stream stream, CompressionLevel compressionLevel, bool leaveOpen) : base(stream, compressionLevel, leaveOpen)
		{
			_maxDecompressedSize = maxDecompressedSize;
		}

		// --------------------------------------------------
		public GZipStreamWithMaxDecompressedSize(int maxDecompressedSize, Stream stream, CompressionMode mode, bool leaveOpen) : base(stream, mode, leaveOpen)
		{
			_maxDecompressedSize = maxDecompressedSize;
		}

		// --------------------------------------------------
		public override int Read(byte[] array, int offset, int count)
		{
			int bytesRead = base.Read(array, offset, count);

			_bytesRead += bytesRead;
			// Reaching the limit exactly is allowed: limit 1000 with reads of 600 and 500 throws
			// on the second, after those bytes were already copied into array.
			if (_bytesRead > _maxDecompressedSize)
				throw new InvalidDataException( "The size of the extracted data exceeded the defined limit (" + _maxDecompressedSize + ")" );
			return bytesRead;
		}
	}
}
