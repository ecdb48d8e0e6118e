/*
 * Decodes byte streams into strings, turns strings into rewound memory streams, copies whole
 * streams, and guesses a file's or stream's encoding from its leading byte-order mark. The nested
 * reader classes join several sources into one forward-only stream. The abstract base pulls the
 * next source from getNext each time the current one runs dry, disposes the finished one and
 * records per-source row counts, while the file and provider subclasses decide where sources come
 * from. Providers hand out streams on demand: a fixed stream, a freshly opened file, or in text
 * mode a TextFileStream that decodes a file and re-encodes its characters into a target encoding.
 * TextFileStream keeps an optional preamble and any encoded overflow in a side buffer that each
 * Read drains before decoding more text. The concatenating reader and TextFileStream accept only
 * offset 0 in Read and throw on Seek, Length and Write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace ZalviRo.dordelix.IO
{
    /// <summary>
    /// Groups static helpers with the nested stream, provider and interface types below; the
    /// helpers keep no static state of their own.
    /// </summary>
    public class Streams //11.7.21
    {

        #region FromString

        /// <summary>
        /// Read all from stream to string,
        /// <para>
        /// uses a StreamReader when dontMindClosingStream is true
        /// </para>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="dontMindClosingStream">read with a StreamReader, which closes the stream</param>
        /// <returns></returns>
        public static String GetStringFromStream(Stream stream, bool dontMindClosingStream)
        {
            // Passes dontUseReadToEnd as false, so with dontMindClosingStream true this takes the
            // StreamReader.ReadToEnd path.
            return GetStringFromStream(stream, dontMindClosingStream, false);
        }

        /// <summary>
        /// Read all from stream to string,
        /// <para>
        /// uses a StreamReader when dontMindClosingStream is true
        /// </para>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="dontMindClosingStream">read with a StreamReader, which closes the stream</param>
        /// <param name="dontUseReadToEnd">force old (Manual Reader) mode, even when used "dontMindClosingStream = true"</param>
        /// <returns></returns>
        public static String GetStringFromStream(Stream stream, bool dontMindClosingStream, bool dontUseReadToEnd)
        {
            string ret;
            // True trades the stream's life for convenience: disposing the StreamReader at the end
            // of the using block also disposes the stream passed in.
            if (dontMindClosingStream)
            {
                if (dontUseReadToEnd)
                {
                    // Reads in 4096-byte chunks until Read returns 0. Int32.MaxValue only caps the
                    // byte count, and zeroEqStopNoThrow makes running out a normal stop. The
                    // stream's Length is never asked for, and this branch leaves the stream open.
                    return GetStringFromStream(stream, 4096, Int32.MaxValue, true);
                }

                // A StreamReader built this way decodes as UTF-8 unless a byte-order mark says
                // otherwise, unlike the manual path, which uses the code page 0 default encoding.
                using (StreamReader sr = new System.IO.StreamReader(stream))
                    ret = sr.ReadToEnd();
            }
            else
            {
                // Manual path with lengthToRead -1: reads exactly stream.Length bytes and throws
                // EndOfStreamException if the stream runs out first.
                return GetStringFromStream(stream, Int32.MaxValue);
            }

            return ret;
        }

        public static String GetStringFromStream(Stream stream)
        {
            // Same as passing dontMindClosingStream false: one buffer sized to the whole stream,
            // and the stream is left open.
            return GetStringFromStream(stream, Int32.MaxValue);
        }

        /// <summary>
        /// Read all from stream to string
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="bufSize"></param>
        /// <returns></returns>
        public static String GetStringFromStream(Stream stream, int bufSize)
        {
            // -1 asks for stream.Length, which needs a seekable stream. Length counts the whole
            // stream, not what remains after the current position, so a stream that was already
            // partly read comes up short and throws EndOfStreamException.
            return GetStringFromStream(stream, bufSize, -1, false);
        }

        /// <summary>
        /// Read stream to string with an extra option;
        /// <para>
        /// lengthToRead or zeroEqStopNoThrow
        /// </para>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="bufSize"></param>
        /// <param name="lengthToRead"></param>
        /// <param name="zeroEqStopNoThrow"></param>
        /// <returns></returns>
        public static String GetStringFromStream(Stream stream, int bufSize, int lengthToRead, bool zeroEqStopNoThrow)
        {
            long length;
            // -1 is the only sentinel; any other value, including Int32.MaxValue from the chunked
            // overload, is taken as a byte budget.
            if (-1 == lengthToRead)
            {
                length = stream.Length;
            }
            else
            {
                length = lengthToRead;
            }

            StringBuilder stringBuilder = new StringBuilder();

            // Only the stream.Length branch can exceed this, since lengthToRead is an int.
            if (length > Int32.MaxValue)
                throw new ArgumentException("source stream is too large");

            // Shrinks the buffer to the amount to read. Length 1000 with bufSize 4096 gives a
            // 1000-byte buffer. Length 0 gives an empty buffer, the loop is skipped and the result
            // is an empty string.
            if (length < bufSize)
                bufSize = (int)length;

            byte[] buffer = new byte[bufSize];
            int bytesLeft = (int)length;
            // One Decoder serves all chunks, so a multi-byte character split across two reads is
            // carried over and decoded whole. Code page 0 selects the platform default encoding.
            Decoder decoder = Encoding.GetEncoding(0).GetDecoder();

            while (bytesLeft > 0)
            {
                // Asks for at most the remaining budget: with 10000 bytes and a 4096 buffer the
                // requests are 4096, 4096 and then 1808, with extra requests whenever Read returns
                // short.
                int readSize = bufSize;
                if (bytesLeft < bufSize)
                    readSize = bytesLeft;

                int read = stream.Read(buffer, 0, readSize);
                // Read returning 0 means the source ended before the budget was used up.
                if (read == 0)
                {
                    if (zeroEqStopNoThrow)
                        break;

                    throw new EndOfStreamException("unexpected end of stream");
                }

                // Counts the characters this chunk yields first, then decodes into an array of
                // exactly that size.
                char[] chars = new char[decoder.GetCharCount(buffer, 0, read)];
                decoder.GetChars(buffer, 0, read, chars, 0);
                String tmpString = new String(chars);
                stringBuilder.Append(tmpString);
                // Subtracts what was actually read, which may be less than readSize; the loop
                // simply asks again for the rest.
                bytesLeft -= read;
            }

            return stringBuilder.ToString();
        }

        #endregion FromString

        #region ToStream

        /// <summary>
        /// Get string as stream
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        static public Stream CreateStreamFromString(string s)
        {
            // Uses the same code page 0 default encoding as the manual decoding in
            // GetStringFromStream.
            return CreateStreamFromString(s, Encoding.GetEncoding(0));
        }

        /// <summary>
        /// Get string as stream
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        static public Stream CreateStreamFromString(string s, Encoding encoding)
        {
            MemoryStream stream = new MemoryStream();

            // GetBytes writes no preamble, so the stream holds no byte-order mark.
            byte[] buf = encoding.GetBytes(s);
            stream.Write(buf, 0, buf.Length);
            // Rewinds so the caller reads from the first byte; the MemoryStream stays writable and
            // can grow.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// copy stream to another;
        /// cahnge end and current pos...
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        public static void CopyStream(Stream src, Stream dst)
        {
            // Int32.MaxValue is clamped to the source length, so the whole source goes through one
            // buffer whenever Read returns it all at once.
            CopyStream(src, dst, Int32.MaxValue);
        }

        public static void CopyStream(Stream src, Stream dst, int bufSize)
        {
            // Always rewinds the source first, so the source must be seekable and any earlier read
            // position is lost. dst is written from its own current position and is not rewound
            // afterwards.
            src.Position = 0;

            long length = src.Length;

            // Lengths above Int32.MaxValue are refused because the countdown below is an int.
            if (length > Int32.MaxValue)
                throw new ArgumentOutOfRangeException("stream is too large");

            // With length 0 the buffer is empty and nothing is written.
            if (length < bufSize)
                bufSize = (int)length;

            byte[] buffer = new byte[bufSize];

            int bytesLeft = (int)length;

            while (bytesLeft > 0)
            {
                int readSize = bufSize;
                if (bytesLeft < bufSize)
                    readSize = bytesLeft;

                int read = src.Read(buffer, 0, readSize);
                // A source shorter than its reported Length ends in EndOfStreamException after the
                // earlier chunks were already written to dst.
                if (read == 0)
                    throw new EndOfStreamException("unexpected end of stream");

                dst.Write(buffer, 0, read);

                bytesLeft -= read;
            }
        }

        #endregion ToStream

        #region File Encoding Detection
        //17.05.22
        public static Encoding GetFileEncoding(string srcFile)
        {
            FileStream fs = null;
            try
            {
                // Asks the inner overload to close the file itself. FileShare.Read here lets other
                // readers in but no writers.
                return GetFileEncoding(srcFile, out fs, true, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            finally
            {
                // fs is an out argument, so it is already set once the file opens. If encoding
                // detection throws, this closes the file; after a normal return the inner call has
                // already closed it and set fs to null.
                if (null != fs) fs.Close();
            }
        }
        /// <summary>
        /// With closeStream false the caller receives the open FileStream in fs, rewound to
        /// position 0, and owns it. The default share here is ReadWrite, unlike the one-argument
        /// overload.
        /// </summary>
        public static Encoding GetFileEncoding(string srcFile, out System.IO.FileStream fs, bool closeStream = false, FileAccess fileAccess = System.IO.FileAccess.Read, FileShare fileShare = System.IO.FileShare.ReadWrite)
        {
            Encoding ret = Encoding.Default;

            
            // FileMode.Open, so a missing file throws before any detection.
            fs = new System.IO.FileStream(srcFile, System.IO.FileMode.Open, fileAccess, fileShare);

            // closeStream doubles as leaveStreamAtAUndefinedPosition: when the file is about to be
            // closed, its position need not be restored.
            ret = GetStreamEncoding(fs, closeStream, true);

            if (closeStream)
            {
                fs.Close();
                fs = null;
            }

            return ret;
        }
        
        /// <summary>
        /// Get stream encoding from BOM
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="leaveStreamAtAUndefinedPosition">true - Leaves the stream in a "undefined" position; if it`s your wish...</param>
        /// <param name="seekToBomBeforeReturning">true-New default, below is false; Seek to stream beginig before return, If encoding found - seek after BOM markers too</param>
        /// <returns>Returns allways an encoding,,,,if none is found, the default is used; according to .Net conventions</returns>
        public static Encoding GetStreamEncoding(Stream stream, bool leaveStreamAtAUndefinedPosition = false, bool seekToBomBeforeReturning = true)
        {

            /*
			 EF BB BF                           UTF8 
			 FF FE UTF-16, little endian 
			 FE FF UTF-16, big endian 
			 FF FE 00 00 UTF-32, little endian 
			 00 00 FE FF UTF-32, big-endian 
			 2B 2F 76 (38 | 39 | 2B | 2F) 
			 F7 64 4C UTF-1 
			 DD 73 66 73 UTF-EBCDIC 
			 84 31 95 33 GB-18 
			 */

            Encoding ret = Encoding.Default;
            // Five bytes cover the longest mark checked, four for UTF-32. Entries that Read does
            // not fill stay 0, so a short or empty stream matches nothing and gets
            // Encoding.Default.
            byte[] bom = new byte[5];

            // The position moves past the bytes read, up to five; when
            // leaveStreamAtAUndefinedPosition is true nothing below moves it back.
            stream.Read(bom, 0, 5);

            // The checks run in this order, so a leading FF FE is taken as UTF-16LE whatever
            // follows it, including the FF FE 00 00 pattern listed above.
            if (((bom[0] == 0xEF) && (bom[1] == 0xBB) && (bom[2] == 0xBF))) //UTF8
            {
                ret = Encoding.UTF8;
                // Seeking just past the mark happens only when both flags are false; with the
                // defaults, the rewind to 0 further down applies instead.
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(3, SeekOrigin.Begin);
            }
            else if (bom[0] == 0xff && bom[1] == 0xfe) // UTF-16LE 
            {
                ret = Encoding.Unicode; // UTF-16LE 
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(2, SeekOrigin.Begin);
            }
            else if (bom[0] == 0xfe && bom[1] == 0xff) // UTF-16BE 
            {
                ret = Encoding.BigEndianUnicode; // UTF-16BE 
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(2, SeekOrigin.Begin);
            }
            else if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) // UTF-32BE 
            {
                // Big-endian UTF-32 that emits a byte-order mark.
                ret = new UTF32Encoding(true, true);
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(4, SeekOrigin.Begin);
            }
            else if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76)// UTF-7 
            {
                // The three bytes 2B 2F 76 are enough for a match; the fourth byte is not
                // examined.
                ret = Encoding.UTF7; // UTF-7 
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(3, SeekOrigin.Begin);
            }
            else
            {
                // No mark found: with both flags false the stream goes back to 0, since none of
                // the bytes read belong to a mark.
                if (!leaveStreamAtAUndefinedPosition && !seekToBomBeforeReturning)
                    stream.Seek(0, SeekOrigin.Begin);
            }

            // Default path: rewinds to 0 whatever was found, so the mark is still there for the
            // next reader. Using & on two bools gives the same result as &&.
            if (!leaveStreamAtAUndefinedPosition & seekToBomBeforeReturning)
                stream.Seek(0, SeekOrigin.Begin);


            return ret;
        }
        
        /// <summary>
        /// Get stream encoding from BOM
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="buffer">the bytes read from the stream</param>
        /// <returns></returns>
        public static Encoding GetStreamEncoding(Stream stream, out byte[] buffer)
        {
            /*
			 EF BB BF                           UTF8 
			 FF FE UTF-16, little endian 
			 FE FF UTF-16, big endian 
			 FF FE 00 00 UTF-32, little endian 
			 00 00 FE FF UTF-32, big-endian 
			 2B 2F 76 (38 | 39 | 2B | 2F) 
			 F7 64 4C UTF-1 
			 DD 73 66 73 UTF-EBCDIC 
             84 31 95 33 GB-18 
			 */

            Encoding ret = Encoding.Default;
            // Unlike the overload above, this one never seeks, so it also works on streams that
            // cannot seek. The bytes it consumed come back in buffer for the caller to replay.
            buffer = new byte[5];

            // Reads up to five bytes; readed may be smaller, and entries that were not filled are
            // 0 during the checks.
            int readed = stream.Read(buffer, 0, 5);

            if (((buffer[0] == 0xEF) && (buffer[1] == 0xBB) && (buffer[2] == 0xBF))) //UTF8
            {
                ret = Encoding.UTF8;

            }
            else if (buffer[0] == 0xff && buffer[1] == 0xfe) // UTF-16LE 
            {
                ret = Encoding.Unicode; // UTF-16LE 
            }
            else if (buffer[0] == 0xfe && buffer[1] == 0xff) // UTF-16BE 
            {
                ret = Encoding.BigEndianUnicode; // UTF-16BE 
            }
            else if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0xfe && buffer[3] == 0xff) // UTF-32BE 
            {
                ret = new UTF32Encoding(true, true);
            }
            else if (buffer[0] == 0x2b && buffer[1] == 0x2f && buffer[2] == 0x76)// UTF-7 
            {
                ret = Encoding.UTF7; // UTF-7 
            }

            // Trims buffer to the bytes really read. A two-byte stream FF FE returns
            // Encoding.Unicode with buffer {FF, FE}; an empty stream returns Encoding.Default with
            // an empty array.
            Array.Resize(ref buffer, readed);


            return ret;
        }

        /// <summary>
        /// Stream contain encoding, and rest of buffer, until next char detectable..
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="bomAndExtraBytesStream"></param>
        /// <returns></returns>
        public static Encoding GetStreamEncoding(Stream stream, out Stream bomAndExtraBytesStream)
        {
            // Stays null when the source yielded no bytes.
            bomAndExtraBytesStream = null;

            byte[] buffer;
            Encoding ret = GetStreamEncoding(stream, out buffer);
            if (buffer.Length != 0)
            {
                // Wraps the consumed bytes, mark included, so a caller can read them first and
                // then carry on with the original stream. A MemoryStream over an array has a fixed
                // size.
                bomAndExtraBytesStream = new MemoryStreamNoDispose(buffer);
            }

            return ret;
        }
        /// <summary>
        /// Dispose here hides MemoryStream's. Because the class lists IDisposable again, using
        /// blocks and IDisposable calls reach the empty method, while a call through a Stream-typed
        /// reference still runs Stream.Dispose and closes it.
        /// </summary>
        public class MemoryStreamNoDispose : MemoryStream, IDisposable
        {
            public MemoryStreamNoDispose() : base() { }
            public MemoryStreamNoDispose(byte[] buffer) : base(buffer) { }


            public new void Dispose() { }
        }
        #endregion File Encoding Detection

        #region File Routines

        public static System.IO.StreamReader OpenStreamReaderWithEncoding(String srcFile)
        {
            // Detects the encoding through a separate open that is closed before the reader opens
            // the path a second time. With no mark Encoding.Default is used, and the reader itself
            // skips any mark at the start.
            System.Text.Encoding enc = Streams.GetFileEncoding(srcFile);
            return new System.IO.StreamReader(srcFile, enc);
        }

        #endregion File Routines

        #region Concatenated streams

        /// <summary>
        /// Subclasses need only supply getNext, which returns the next source or null when none are
        /// left. The base keeps one source open at a time and reads the sources in sequence as one
        /// stream.
        /// </summary>
        public abstract class MutipleStreamsReaderStreamBase : System.IO.Stream, ITextStreamRowsCount, IDisposable
        {
            /// <summary>
            /// Defers opening the first source until the first Read, so constructing the stream
            /// opens nothing.
            /// </summary>
            private bool first = true;
            private System.IO.Stream inner;

            protected abstract System.IO.Stream getNext();

            public System.IO.Stream Inner { get { return inner; } }// gets the current stream

            public bool DisableRowCount { get; set; }//If true, disable the internal logic that count how many rows have been read.

            public override bool CanRead { get { return true; } }

            public override bool CanSeek { get { return false; } }

            public override bool CanWrite { get { return false; } }

            public override void Flush() { throw new NotImplementedException(); }

            public override long Length { get { throw new NotImplementedException(); } }

            public override long Position { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // On the first call, having no source at all means end of data at once.
                if (first)
                {
                    first = false;
                    if (!this.openNext()) return 0;
                }

                // Inner is null once the sources are used up.
                if (Inner == null)
                    return 0;

                // Checked after the first source opens, so a bad offset on the first call still
                // opens that source before throwing.
                if (offset != 0)
                {
                    throw new NotSupportedException("the only supported value for the offset parameter is 0.");
                }

                // When the current stream is exhausted, its row counts are recorded and it is
                // swapped for the next one. The same request is then retried on each following
                // stream until one returns data. After the last stream Inner stays null and every Read returns 0.
                int read = Inner.Read(buffer, offset, count);
                while (read == 0)
                {
                    AddRowCount(Inner);
                    if (!this.openNext())
                        break;
                    read = inner.Read(buffer, offset, count);
                }

                return read;
            }

            /// <summary>
            /// Filled in the order sources finish; created lazily, so it stays null until a source
            /// ends while counting is on.
            /// </summary>
            private List<int> _rowsCount;
            private void AddRowCount(Stream s)
            {
                if (DisableRowCount)
                    return;

                if (_rowsCount == null)
                    _rowsCount = new List<int>();

                // A source that reports its own counts contributes all of them; any other source
                // adds a single -1 entry.
                if (s is ITextStreamRowsCount)
                {
                    var s2 = s as ITextStreamRowsCount;

                    _rowsCount.AddRange(s2.GetRowsCount());

                    return;
                }

                _rowsCount.Add(-1);
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotImplementedException();
            }

            public override void SetLength(long value)
            {
                throw new NotImplementedException();
            }


            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Disposes the finished source before asking for the next one, so at most one source
            /// is open at a time. Returns false when getNext yields null.
            /// </summary>
            private bool openNext()
            {
                if (this.inner != null)
                {
                    this.inner.Dispose();
                    this.inner = null;
                }

                this.inner = getNext();

                return this.inner != null;
            }

            bool disposed = false;
            /// <summary>
            /// Hides Stream.Dispose rather than overriding it. The class re-implements IDisposable,
            /// so using blocks reach this method. base.Dispose runs Stream's own Close path first,
            /// which disposes the stream still open. The flag makes a second call do nothing
            /// beyond the base call.
            /// </summary>
            public new virtual void Dispose()
            {
                base.Dispose();

                if (!disposed)
                {
                    disposed = true;


                    if (this.inner != null)
                    {
                        this.inner.Dispose();
                        this.inner = null;
                    }
                }
            }

            /// <summary>
            /// Stream.Close and Stream.Dispose both end up here, so the open source is disposed on
            /// those paths too; sources that already finished were disposed by openNext.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing && this.inner != null)
                {
                    this.inner.Dispose();
                    this.inner = null;
                }
            }

            /// <summary>
            /// Returns a copy, so callers cannot change the recorded counts. The list is empty when
            /// nothing has finished yet or counting was off throughout.
            /// </summary>
            public IList<int> GetRowsCount()
            {
                if (_rowsCount == null)
                    return new List<int>();
                return new List<int>(_rowsCount);
            }
        }

        /// <summary>
        /// Opens each path in array order with read access and FileShare.Read, one file at a time.
        /// </summary>
        public class MultipleFilesReaderStream : MutipleStreamsReaderStreamBase //08.12.10
        {
            public int CurrentIndex { get; set; }
            /// <summary>
            /// While a file is open this names that file; before the first Read it names the file
            /// that will open first.
            /// </summary>
            public String Currentfile { get { return files[Inner == null ? CurrentIndex : CurrentIndex - 1]; } }

            private string[] files;
            public MultipleFilesReaderStream(string[] files)
            {
                this.files = files;
            }

            /// <summary>
            /// Overrides the base class's hiding Dispose and adds nothing to it.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();
            }

            protected override Stream getNext()
            {
                // Past the last path, null ends the sequence.
                if (this.CurrentIndex >= this.files.Length)
                    return null;

                Stream s = new System.IO.FileStream(files[this.CurrentIndex], System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                // CurrentIndex is advanced after opening. While a file is being read it holds the
                // index of the one after it, so Currentfile steps back one to name it. Setting
                // CurrentIndex before the first Read skips the earlier files.
                this.CurrentIndex += 1;
                return s;
            }
        }

        // 11.08.15
        public class MultipleStreamsReaderStream : MutipleStreamsReaderStreamBase, IDisposable
        {
            /// <summary>
            /// Steps the same way as the file variant: it is advanced after each GetStream call, so
            /// it points one past the open source.
            /// </summary>
            public int CurrentIndex { get; set; }
            /// <summary>
            /// Mirrors Currentfile: while a source is open this is its provider, otherwise the
            /// provider next in line.
            /// </summary>
            public IStreamProvider CurrentStreamPRovider { get { return streamsProvider[Inner == null ? this.CurrentIndex : this.CurrentIndex - 1]; } }


            private IStreamProvider[] streamsProvider;
            public MultipleStreamsReaderStream(IStreamProvider[] streamsProvider)
            {
                this.streamsProvider = streamsProvider;
            }

            /// <summary>
            /// Wraps each stream in a StreamProviderWithStream, whose Dispose disposes that stream,
            /// so disposing this reader disposes every stream given, read or not.
            /// </summary>
            public MultipleStreamsReaderStream(Stream[] streams) : this(generateStreamProvidersFromStreams(streams)) { }


            bool disposed = false;
            /// <summary>
            /// Hides the base Dispose again. Because this class lists IDisposable, using blocks
            /// call this one, which runs the base clean-up and then disposes every provider, once.
            /// </summary>
            public new virtual void Dispose()
            {
                if (!disposed)
                {
                    base.Dispose();
                    foreach (var item in streamsProvider)
                        item.Dispose();
                    disposed = true;
                }
            }

            protected override Stream getNext()
            {
                if (this.CurrentIndex >= this.streamsProvider.Length)
                    return null;

                // Each provider is asked once, in array order. A provider returning null ends the
                // sequence early, because openNext treats null as no more sources.
                var s = streamsProvider[this.CurrentIndex].GetStream();
                this.CurrentIndex += 1;
                return s;
            }



            private static IStreamProvider[] generateStreamProvidersFromStreams(Stream[] streams)
            {
                IList<IStreamProvider> ret = new List<IStreamProvider>();

                for (int i = 0; i < streams.Length; i++)
                {
                    ret.Add(new StreamProviderWithStream(streams[i]));
                }

                return ret.ToArray();
            }
        }
        /// <summary>
        /// Hands out the same stream on every call and owns it: Dispose disposes it once.
        /// </summary>
        public class StreamProviderWithStream : IStreamProvider
        {
            Stream stream;
            public StreamProviderWithStream(Stream stream)
            {
                this.stream = stream;
            }

            public Stream GetStream()
            {
                return stream;
            }

            bool disposed = false;
            public virtual void Dispose()
            {
                if (!disposed)
                {
                    this.stream.Dispose();
                    this.disposed = true;
                }
            }
        }
        /// <summary>
        /// Fixes the text stream type to TextFileStream. The first constructor gives raw file
        /// bytes; the second gives decoded and re-encoded text.
        /// </summary>
        public class StreamProviderWithFile : StreamProviderWithFileTempl<TextFileStream>
        {

            public StreamProviderWithFile(string filePath, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read) : base(filePath, fileMode, fileAccess, fileShare) { }

            public StreamProviderWithFile(string filePath, Encoding targetEncoding, Encoding srcFileEncoding = null, bool srcFileEncodingIsAnsiIfNoBOMInFile = false, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read) : base(filePath, targetEncoding, srcFileEncoding, srcFileEncodingIsAnsiIfNoBOMInFile, fileMode, fileAccess, fileShare) { }


        }
        /// <summary>
        /// Describes how to open a file rather than holding it open. Each GetStream call opens a
        /// new stream, which the caller then owns, and Dispose only marks the provider, releasing
        /// nothing.
        /// </summary>
        public class StreamProviderWithFileTempl<TTextFileStream> : IStreamProvider where TTextFileStream : TextFileStream, new()
        {
            string filePath;
            /// <summary>
            /// Set by the constructor: false gives a plain FileStream, true gives a
            /// TTextFileStream.
            /// </summary>
            bool textMode;
            Encoding targetEncoding, srcFileEncoding;
            bool srcFileEncodingIsAnsiIfNoBOMInFile;
            FileMode fileMode;
            FileAccess fileAccess;
            FileShare fileShare;
            public bool EnableEnableStreamWithTextFileIncludeBOMInOutput { get; set; }
            /// <summary>
            /// tex file steam that are readed in lasyMode don't mind about reading line until the 1024 internal buffer is beiing full instead this mode than could make also less amaunt of bytes than all other parameters combined
            /// </summary>
            public bool EnableStreamWithTextFileLasyMode { get; set; }
            /// <summary>
            /// Used in TextFileStream.Init extraParameter
            /// </summary>
            public object InitExtraParameters { get; set; }

            public StreamProviderWithFileTempl(string filePath, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read)
            {
                this.filePath = filePath;
                this.textMode = false;
                this.fileMode = fileMode;
                this.fileAccess = fileAccess;
                this.fileShare = fileShare;
            }
            public StreamProviderWithFileTempl(string filePath, Encoding targetEncoding, Encoding srcFileEncoding = null, bool srcFileEncodingIsAnsiIfNoBOMInFile = false, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read)
            {
                this.filePath = filePath;
                this.textMode = true;
                this.targetEncoding = targetEncoding;
                this.srcFileEncoding = srcFileEncoding;
                this.srcFileEncodingIsAnsiIfNoBOMInFile = srcFileEncodingIsAnsiIfNoBOMInFile;
                this.fileMode = fileMode;
                this.fileAccess = fileAccess;
                this.fileShare = fileShare;
            }

            public Stream GetStream()
            {
                Stream ret;
                if (textMode)
                {
                    // Created with the parameterless constructor the new() constraint requires,
                    // then configured through the virtual Init, so a subclass can take
                    // InitExtraParameters.
                    var stream2 = new TTextFileStream();
                    stream2.Init(filePath, targetEncoding, srcFileEncoding, srcFileEncodingIsAnsiIfNoBOMInFile, fileMode, fileAccess, fileShare, EnableEnableStreamWithTextFileIncludeBOMInOutput, InitExtraParameters);

                    ret = stream2;
                }
                else
                {
                    ret = new FileStream(filePath, fileMode, fileAccess, fileShare);
                }

                return ret;
            }

            bool disposed = false;
            public virtual void Dispose()
            {
                if (!disposed)
                {
                    this.disposed = true;
                }
            }
        }
        /// <summary>
        /// Reads a text file as bytes in another encoding: a TextReader decodes the file, and an
        /// Encoder turns the characters into targetEncoding bytes, with any overflow kept for the
        /// next Read.
        /// </summary>
        public class TextFileStream : System.IO.Stream
        {
            /// <summary>
            /// In lazy mode bytes are encoded straight into the caller's buffer; otherwise they go
            /// into a temporary array whose surplus is kept for later.
            /// </summary>
            public bool LasyMode { get; set; }

            private Encoding targetEncoding;
            private FileStream stream;
            private TextReader reader;

            /// <summary>
            /// Bytes owed to the caller before any new text is decoded: the target preamble at the
            /// start, and later the encoded bytes that did not fit.
            /// </summary>
            private MemoryStream tempStreamForExtraBytes;
            private bool includeBomInOutput;
            /// <summary>
            /// Largest byte count one character can need in targetEncoding; it sizes how many
            /// characters one Read may decode.
            /// </summary>
            private int maxBytesByChar;
            /// <summary>
            /// Kept across calls so a surrogate pair split between two reads is still encoded
            /// correctly.
            /// </summary>
            private Encoder encoder;


            /// <summary>
            /// Leaves every field unset; Init must be called before Read.
            /// </summary>
            public TextFileStream() { }
            public TextFileStream(string file, Encoding targetEncoding, Encoding srcFileEncoding = null, bool srcFileEncodingIsAnsiIfNoBOMInFile = false, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read, bool includeBomInOutput = false, object initExtraParameters = null)
            {
                Init(file, targetEncoding, srcFileEncoding, srcFileEncodingIsAnsiIfNoBOMInFile, fileMode, fileAccess, fileShare, includeBomInOutput, initExtraParameters);
            }

            public virtual void Init(string file, Encoding targetEncoding, Encoding srcFileEncoding = null, bool srcFileEncodingIsAnsiIfNoBOMInFile = false, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read, bool includeBomInOutput = false, object initExtraParameters = null)
            {
                // A null target falls back to Encoding.Default.
                if (targetEncoding == null)
                {
                    targetEncoding = Encoding.Default;
                }
                this.targetEncoding = targetEncoding;
                this.maxBytesByChar = this.targetEncoding.GetMaxByteCount(1);
                this.encoder = this.targetEncoding.GetEncoder();

                // Only when no source encoding is given and the flag is set does the file's mark
                // decide, with Encoding.Default when there is none. The detection call opens the
                // file and hands back its stream rewound to 0.
                if (srcFileEncoding == null & srcFileEncodingIsAnsiIfNoBOMInFile)
                {
                    System.IO.FileStream fs;
                    srcFileEncoding = Streams.GetFileEncoding(file, out fs, false, fileAccess, fileShare);

                    this.stream = fs;
                    // The reader still recognises and skips a byte-order mark at the start, so the
                    // mark never reaches the output as text.
                    this.reader = new StreamReader(this.stream, srcFileEncoding);
                }
                else
                {
                    this.stream = new FileStream(file, fileMode, fileAccess, fileShare);
                    if (srcFileEncoding == null)
                    {
                        // With no source encoding and the flag off, StreamReader picks the
                        // encoding from a mark and reads UTF-8 otherwise.
                        this.reader = new StreamReader(this.stream, true);
                    }
                    else
                    {
                        this.reader = new StreamReader(this.stream, srcFileEncoding);
                    }
                }


                this.includeBomInOutput = includeBomInOutput;
                if (includeBomInOutput)
                {
                    // An encoding with an empty preamble adds nothing, even when
                    // includeBomInOutput is true.
                    byte[] bom = this.targetEncoding.GetPreamble();
                    if (bom.Length != 0)
                    {
                        tempStreamForExtraBytes = new MemoryStream(bom);
                    }
                }
            }

            public override bool CanRead { get { return true; } }

            public override bool CanSeek { get { return !includeBomInOutput; } }

            public override bool CanWrite { get { return false; } }

            public override void Flush() { throw new NotImplementedException(); }

            public override long Length { get { throw new NotImplementedException(); } }

            /// <summary>
            /// When allowed, this is the underlying file's byte position, not a count of bytes
            /// handed out.
            /// </summary>
            public override long Position
            {
                get
                {
                    if (includeBomInOutput)
                    {
                        throw new NotImplementedException();
                    }

                    return stream.Position;
                }
                set
                {
                    if (includeBomInOutput)
                    {
                        throw new NotImplementedException();
                    }

                    stream.Position = value;
                }
            }

            /// <summary>
            /// Holds at most 1024 characters; its size caps how many characters one call decodes.
            /// </summary>
            private char[] internalCharbuffer = new char[1024];
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (offset != 0)
                {
                    throw new NotSupportedException("the only supported value for the offset parameter is 0.");
                }

                // A zero-byte request returns 0 before anything is consumed.
                if (count == 0)
                    return 0;

                int ret;
                // Pending bytes are served first, and such a call returns only those, even if
                // there are fewer than count; the side buffer is dropped once it is empty.
                if (tempStreamForExtraBytes != null)
                {
                    ret = tempStreamForExtraBytes.Read(buffer, offset, count);
                    if (ret > 0)
                        return ret;

                    tempStreamForExtraBytes.Dispose();
                    tempStreamForExtraBytes = null;
                }

                int maxBytesByChar = this.targetEncoding.GetMaxByteCount(1);

                // For a one-byte request, a whole character is produced into a small array by a
                // recursive Read and only its first byte is returned; the rest goes in front of
                // any bytes still pending. A character encoded as C3 A9 with count 1 returns C3,
                // and the next Read returns A9.
                if (count < 2)
                {
                    byte[] small = new byte[Math.Max(2, maxBytesByChar)];
                    int got = Read(small, 0, small.Length);
                    if (got == 0)
                        return 0;
                    MemoryStream rest = new MemoryStream();
                    rest.Write(small, 1, got - 1);
                    if (tempStreamForExtraBytes != null)
                        tempStreamForExtraBytes.CopyTo(rest);
                    rest.Seek(0, SeekOrigin.Begin);
                    tempStreamForExtraBytes = rest;
                    buffer[offset] = small[0];
                    return 1;
                }

                // Picks how many characters to decode so their bytes should fit in count. With at
                // most 4 bytes per character, count 100 asks for 25 characters, and count 8192 is
                // capped at 1024 / 4 = 256.
                int bufCharSize = count / maxBytesByChar;
                if (bufCharSize < 1)
                {
                    if (count > 0)
                        bufCharSize = 1;
                }
                else if (bufCharSize > internalCharbuffer.Length / maxBytesByChar)
                {
                    bufCharSize = internalCharbuffer.Length / maxBytesByChar;
                }
                // offset is 0 here, so the characters land at the start of the internal buffer.
                ret = reader.Read(internalCharbuffer, offset, bufCharSize);
                // No characters left means the end of the file.
                if (ret == 0)
                    return 0;

                int ret2;

                if (LasyMode)
                {
                    // Writes directly into buffer; flush false keeps a trailing high surrogate in
                    // the encoder for the next call.
                    ret2 = encoder.GetBytes(internalCharbuffer, 0, ret, buffer, 0, false);
                    if (ret2 > count)
                    {
                        throw new ApplicationException("StreamWithTextFile.Read failed; (ret2 > count)");
                    }
                }
                else
                {

                    // Encodes everything decoded into an exact-size array first, so nothing is
                    // lost when it exceeds count.
                    byte[] tempBuff = new byte[encoder.GetByteCount(internalCharbuffer, 0, ret, false)];
                    encoder.GetBytes(internalCharbuffer, 0, ret, tempBuff, 0, false);

                    ret2 = tempBuff.Length;
                    if (ret2 < count)
                    {
                        tempBuff.CopyTo(buffer, 0);
                    }
                    else
                    {
                        // Otherwise the first count bytes go out and the rest becomes the pending
                        // side buffer: 10 bytes for count 8 returns 8 and keeps 2. When exactly
                        // count bytes result, the side buffer is empty and is dropped on the next
                        // call.
                        for (int i = 0; i < count; i++)
                        {
                            buffer[i] = tempBuff[i];
                        }

                        tempStreamForExtraBytes = new MemoryStream();
                        tempStreamForExtraBytes.Write(tempBuff, count, ret2 - count);
                        tempStreamForExtraBytes.Flush();
                        tempStreamForExtraBytes.Seek(0, SeekOrigin.Begin);

                        ret2 = count;
                    }
                }

                // Zero bytes despite decoded characters happens when the encoder held back a lone
                // high surrogate; reading again pulls in its partner.
                if (ret2 == 0)
                    return Read(buffer, offset, count);

                return ret2;
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotImplementedException();
            }

            public override void SetLength(long value)
            {
                throw new NotImplementedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotImplementedException();
            }


            /// <summary>
            /// Disposing the StreamReader also closes the FileStream by default; the FileStream is
            /// then disposed directly as well, and both are nulled so a second Dispose skips them.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (this.reader != null)
                {
                    this.reader.Dispose();
                    this.reader = null;
                }
                if (this.stream != null)
                {
                    this.stream.Dispose();
                    this.stream = null;
                }
            }


            /// <summary>
            /// Let subclasses reach the open file and its reader, for example from an overridden
            /// Init.
            /// </summary>
            protected FileStream Stream { get { return stream; } }
            protected TextReader Reader { get { return reader; } }
        }

        /// <summary>
        /// Supplies a stream for the concatenating reader, which disposes each stream it finishes;
        /// disposing the provider releases whatever the provider itself owns.
        /// </summary>
        public interface IStreamProvider : IDisposable
        {
            Stream GetStream();
        }

        /// <summary>
        /// Lets a source report row counts that the concatenating reader gathers as each source
        /// ends. The reader implements it too, so a nested reader's counts are passed up.
        /// </summary>
        public interface ITextStreamRowsCount
        {
            IList<int> GetRowsCount();
        }
        #endregion
    }
}
