/*
 * StreamReader that reads the base class's private buffer fields by reflection to report how much
 * decoded text has actually been consumed, as opposed to how far the underlying stream has been
 * read ahead. Every constructor ends by calling UpdateMembers, which finds the fields and records
 * the maximum characters per buffer once. GetCharPos, GetCharLen and GetNumberOfCharsRead read the
 * live values at call time.
 */
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

namespace ZalviRo.Core.IO
{
	// --------------------------------------------------
	public class StreamReader2 : StreamReader
	{
        // --------------------------------------------------
        public int MaxCharPerbuffer { get; private set; }

        // --------------------------------------------------
        private FieldInfo _charPosFI;
        /// <summary>
        /// Lookups of the base StreamReader's private fields, filled by UpdateMembers in every
        /// constructor.
        /// </summary>
        private FieldInfo _charLenFI;
        private FieldInfo _byteLenFI;
        private FieldInfo _maxCharsPerBufferFI;

        // --------------------------------------------------
        public int GetCharPos()
        {
            return (int)_charPosFI.GetValue(this);
        }

        // --------------------------------------------------
        public int GetCharLen()
        {
            // Count of decoded characters the base reader currently holds in its buffer.
            return (int)_charLenFI.GetValue(this);
        }

        // --------------------------------------------------
        public long GetNumberOfCharsRead()
        {
            // Position counts bytes the base reader has pulled into its buffer; subtracting
            // charLen and adding charPos removes what was buffered but not yet consumed. Example:
            // Position 4096, charLen 4096, charPos 100 gives 100. The units match characters where
            // each character takes one byte.
            return this.BaseStream.Position - GetCharLen() + GetCharPos();
        }

        // --------------------------------------------------
        public StreamReader2(Stream stream) : base(stream) 
        {
            // Fields are looked up after the base constructor has finished, so the base buffer
            // state exists when _maxCharsPerBuffer is read.
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(string path) : base(path)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(Stream stream, bool detectEncodingFromByteOrderMarks)
            : base(stream, detectEncodingFromByteOrderMarks)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(string path, bool detectEncodingFromByteOrderMarks)
            : base(path, detectEncodingFromByteOrderMarks)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(string path, Encoding encoding)
            : base(path, encoding)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(Stream stream, Encoding encoding, bool detectEncodingFromByteOrderMarks)
            : base(stream, encoding, detectEncodingFromByteOrderMarks)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(string path, Encoding encoding, bool detectEncodingFromByteOrderMarks)
            : base(path, encoding, detectEncodingFromByteOrderMarks)
        {
            UpdateMembers();
        }
        
        // --------------------------------------------------
        public StreamReader2(Stream stream, Encoding encoding, bool detectEncodingFromByteOrderMarks, int bufferSize)
            : base(stream, encoding, detectEncodingFromByteOrderMarks, bufferSize)
        {
            UpdateMembers();
        }
        
        // --------------------------------------------------
        [SecuritySafeCritical]
        public StreamReader2(string path, Encoding encoding, bool detectEncodingFromByteOrderMarks, int bufferSize)
            : base(path, encoding, detectEncodingFromByteOrderMarks, bufferSize)
        {
            UpdateMembers();
        }

        // --------------------------------------------------
        public StreamReader2(Stream stream, Encoding encoding, bool detectEncodingFromByteOrderMarks, int bufferSize, bool leaveOpen)
            : base(stream, encoding, detectEncodingFromByteOrderMarks, bufferSize, leaveOpen)
        {
            UpdateMembers();
        }
        
        // --------------------------------------------------
        private void UpdateMembers()
        {
            // .NET 4.6.x error: it can't "re"-construct because we want private internal methods of base
            var type = typeof(StreamReader);

            // Lookups go by private field name on StreamReader itself; a missing name gives null,
            // and GetValue on that null then throws NullReferenceException.
            _charPosFI = type.GetField("charPos", BindingFlags.NonPublic | BindingFlags.Instance);
            _charLenFI = type.GetField("charLen", BindingFlags.NonPublic | BindingFlags.Instance);
            _byteLenFI = type.GetField("byteLen", BindingFlags.NonPublic | BindingFlags.Instance);
            _maxCharsPerBufferFI = type.GetField("_maxCharsPerBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
            // Read once; unlike the position getters, MaxCharPerbuffer does not follow later
            // changes.
            MaxCharPerbuffer = (int)_maxCharsPerBufferFI.GetValue(this);
        }
    }
}
