/*
 * Stream wrapper that detaches the wrapped stream before the base Close or Dispose runs, so
 * closing the wrapper leaves the inner stream open for its owner.
 */
using System.IO;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	public class NonClosingStream : AggregateStream
	{
        public NonClosingStream(Stream stream) : base(stream) {}
        
        // --------------------------------------------------
        public override void Close()
		{
			this.Stream = null;
			base.Close();
		}

		// --------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			this.Stream = null;
			base.Dispose(disposing);
		}
	}
}
