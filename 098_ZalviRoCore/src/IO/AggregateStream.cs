using System.IO;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	/// <summary>
	/// Stream that hands every call on to the stream it wraps; a subclass changes one behaviour
	/// by overriding it, or detaches the inner stream by setting Stream to null.
	/// </summary>
	public class AggregateStream : Stream
	{
		protected Stream Stream { get; set; }

		public AggregateStream(Stream stream)
		{
			Stream = stream;
		}

		public override bool CanRead => Stream != null && Stream.CanRead;
		public override bool CanSeek => Stream != null && Stream.CanSeek;
		public override bool CanWrite => Stream != null && Stream.CanWrite;
		public override long Length => Stream.Length;
		public override long Position { get => Stream.Position; set => Stream.Position = value; }
		public override void Flush() => Stream?.Flush();
		public override int Read(byte[] buffer, int offset, int count) => Stream.Read(buffer, offset, count);
		public override long Seek(long offset, SeekOrigin origin) => Stream.Seek(offset, origin);
		public override void SetLength(long value) => Stream.SetLength(value);
		public override void Write(byte[] buffer, int offset, int count) => Stream.Write(buffer, offset, count);

		public override void Close()
		{
			Stream?.Close();
			base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stream?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
