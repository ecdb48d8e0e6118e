/*
 * Presents one or more comma-separated text files, with quoted fields allowed, as a single
 * forward-only UTF-8 stream of tab-separated rows ending in CRLF. Read drives GetBytes, which
 * fills the caller's buffer field by field from GetField. GetField walks the current row's parts
 * and calls GetNextRow when a row runs out. GetNextRow first returns a header built from the
 * description's names, unless headers are off, then parses data rows, opening the next file when
 * one ends and recording each file's data row count. The UTF-8 byte order mark precedes the very
 * first field unless NoPreamble is set.
 */
using static ZalviRo.dordelix.IO.Streams;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO
{
    internal class QUAVEVIOCsvToBQCsvStream : Stream, ITextStreamRowsCount, IDisposable
    {
        /// <summary>
        /// Column cap for a row; at int.MaxValue it never stops an index from advancing.
        /// </summary>
        static int MAX_COL_MINUS1 = Int32.MaxValue;

        string[] _filesPath;
        /// <summary>
        /// Position in _filesPath of the file being parsed; it only moves forward.
        /// </summary>
        int _indexInFilesPath;
        TextFieldParser _parser;
        string[] _parts;
        /// <summary>
        /// Part of _parts being copied; -2 marks a fresh row whose first field is not yet loaded,
        /// which is where GetField decides on the preamble.
        /// </summary>
        int _indexInParts;
        string _currentFieldStr;
        static Encoding _encoding = Encoding.UTF8;
        static byte[] _tab = _encoding.GetBytes("\t");
        static byte[] _crlf = _encoding.GetBytes("\r\n");
        static string _crlfStr = "\r\n";
        /// <summary>
        /// Bytes of the field being copied, with _indexInCurrentField as the read position inside
        /// them.
        /// </summary>
        byte[] __currentField;
        /// <summary>
        /// Set when a field is loaded and cleared once its leading tab is written, so a tab cut off
        /// at the end of a buffer is not written twice.
        /// </summary>
        bool _needtab;
        int _indexInCurrentField;
        INameAndSqlDbTypeList _description;
        string[] _header;
        bool _headerSent;
        /// <summary>
        /// True until the first row has been fully copied; the preamble is only added while it
        /// holds.
        /// </summary>
        bool _firstRow = true;
        /// <summary>
        /// File index last passed to AddRowCount, so each file's count is stored once.
        /// </summary>
        int _lastIndexInFilePathUsedToAddRowCount = -1;
        int _rowCount;

        internal bool NoHeader { get; set; }    // must be set immediately after stream creation
        internal bool NoPreamble { get; set; }    // must be set immediately after stream creation

        public string ListSeparator { get; set; }

        byte[] _currentField
        {
            get
            {
                return __currentField;
            }

            // Keeps _currentFieldStr as the decoded text of the same bytes, or null when the field
            // is cleared.
            set
            {
                __currentField = value;
                if (value == null)
                {
                    _currentFieldStr = null;
                }
                else
                {
                    _currentFieldStr = _encoding.GetString(value);
                }
            }
        }

        /// <summary>
        /// Each file gets its own parser splitting on commas with quote handling, and the per-file
        /// data row count restarts at zero.
        /// </summary>
        private void CreateParser(string filePath)
        {
            _parser = new TextFieldParser(filePath);
            _parser.Delimiters = new string[] { "," };
            _parser.HasFieldsEnclosedInQuotes = true;
            _rowCount = 0;
        }

        List<int> _rowsCount;
        /// <summary>
        /// Stores a finished file's count in file order. After the last file ends, later reads keep
        /// hitting the end and call this again with the same index, which the guard turns into a
        /// no-op.
        /// </summary>
        private void AddRowCount(int indexInFilesPath, int rowCount)
        {
            if (_lastIndexInFilePathUsedToAddRowCount == indexInFilesPath)
            {
                return;
            }

            _lastIndexInFilePathUsedToAddRowCount = indexInFilesPath;

            if (_rowsCount == null)
            {
                _rowsCount = new List<int>();
            }

            _rowsCount.Add(rowCount);
        }

        /// <summary>
        /// Chains to the single-path constructor with the first path, so the array needs at least
        /// one entry, then replaces the one-entry list with all the paths.
        /// </summary>
        public QUAVEVIOCsvToBQCsvStream(string[] filesPath, INameAndSqlDbTypeList description, bool noHeader = false, bool noPreamble = false)
            : this(filesPath[0], description, noHeader, noPreamble)
        {
            _filesPath = filesPath;
        }

        public QUAVEVIOCsvToBQCsvStream(string filePath, INameAndSqlDbTypeList description, bool noHeader = false, bool noPreamble = false)

        {
            _filesPath = new string[] { filePath };
            CreateParser(filePath);
            _description = description;
            // A constructor noHeader leaves _header null, which GetNextRow treats the same as the
            // NoHeader property.
            if (noHeader)
            {
                _header = null;
}
            else
            {
                // The header row is the description's names in order plus a final CRLF part, so a
                // line break follows the names.
                List<string> parts = new List<string>();
                foreach (var n in description)
                {
                    parts.Add(n.Name);
                }
                parts.Add(_crlfStr);
                _header = parts.ToArray();
            }
            NoPreamble = noPreamble;
            ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }

        public static QUAVEVIOCsvToBQCsvStream CreateStream(string filePath, INameAndSqlDbTypeList description, bool noHeader = false, bool noPreamble = false)
        {
            return new QUAVEVIOCsvToBQCsvStream(filePath, description, noHeader, noPreamble);
        }

        public static QUAVEVIOCsvToBQCsvStream CreateStream(string[] filesPath, INameAndSqlDbTypeList description, bool noHeader = false, bool noPreamble = false)
        {
            return new QUAVEVIOCsvToBQCsvStream(filesPath, description, noHeader, noPreamble);
        }

        override public bool CanRead { get { return true; } }
        override public bool CanSeek { get { return false; } }
        override public bool CanWrite { get { return false; } }
        public override void Flush()
        {
            throw new NotSupportedException();
        }

        override public long Length {
            get {
                throw new NotSupportedException();
            }
            }


        public override long Position
                 {
            get
            {
                throw new NotSupportedException();
             
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Fills the whole request unless the data runs out; 0 means every file has been read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return GetBytes(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        private bool GetNextRow()
        {
            // The header branch runs at most once because it sets _headerSent; every later call
            // parses data.
            if (NoHeader || _headerSent || _header==null)
            {
                _parts = _parser.ReadFields();
                _indexInParts = -2;
                if (_parts == null)
                {
                    // The current file is exhausted, so its count is recorded and following files
                    // are opened until one yields a row; an empty file in between is recorded with
                    // 0.
                    AddRowCount(_indexInFilesPath, _rowCount);

                    while (_parts == null && _indexInFilesPath < _filesPath.Length - 1)
                    {
                        CreateParser(_filesPath[++_indexInFilesPath]);
                        _parts = _parser.ReadFields();
                        if (_parts == null)
                        {
                            AddRowCount(_indexInFilesPath, _rowCount);
                        }
                    }
                }
                if (_parts!=null)
                {
                    // Only data rows are counted; the header never passes through here.
                    _rowCount++;
                    // A field holding a tab, a line break or a quote goes out quoted, its quotes
                    // doubled, so the load job (which reads quotes for these files) keeps it whole.
                    for (int i = 0; i < _parts.Length; i++)
                    {
                        if (_parts[i].IndexOfAny(new char[] { '\t', '\r', '\n', '"' }) >= 0)
                        {
                            _parts[i] = "\"" + _parts[i].Replace("\"", "\"\"") + "\"";
                        }
                    }
                    // The line break rides on the last field's text, so GetBytes needs no separate
                    // end-of-row step: the parts 1 and x go out as 1, tab, x, CRLF.
                    _parts[_parts.Length - 1] += _crlfStr;
                }
                return _parts != null;  
            }
            else
            {
                _parts = _header;
                // The header starts at -2 like any row, so the preamble can go before its first
                // name.
                _indexInParts = -2;
                _headerSent = true;
                return true;
            }
        }

        private bool GetField()
        {
            // A fully copied field moves to the next part or, at the row's last part, drops the
            // row; _parts is still set at that point, so _firstRow becomes false.
            if (_currentField != null && _indexInCurrentField >= _currentField.Length)
            {
                _currentField = null;
                if (_indexInParts < _parts.Length-1 && _indexInParts<MAX_COL_MINUS1)
                {
                    _indexInParts++;
                }
                else
                {
                    _firstRow = _parts == null;
                    _parts = null;
                }
            }
            if (_parts == null)
            {
                if (!GetNextRow())
               {
                    return false;
                }
                _currentField = null;
                _indexInCurrentField = 0;
            }
            if (_currentField == null)
            {
                // The preamble is skipped when it is turned off, when this is not the first row,
                // or when reading has moved past the first file.
                if (_indexInParts == -2 && (NoPreamble || !_firstRow || _indexInFilesPath > 0))
                {
                    _indexInParts = 0;
                }
                // First field of the first row: the bytes of Encoding.UTF8's preamble are put in
                // front of the field's own bytes.
                if (_indexInParts == -2)
                {
                    _indexInParts = 0;
                    byte[] bytes = _encoding.GetBytes(_parts[_indexInParts]);
                    if (_indexInFilesPath > 0)
                    {
                        _currentField = bytes;
                    }
                    else
                    {
                        Byte[] preamble = _encoding.GetPreamble();
                        if (preamble != null)
                        {
                            _currentField = new byte[preamble.Length + bytes.Length];
                            Array.Copy(preamble, 0, _currentField, 0, preamble.Length);
                            Array.Copy(bytes, 0, _currentField, preamble.Length, bytes.Length);
                        }
                        else
                        {
                            _currentField = bytes;
                        }
                    }
                }
                else
                {
                    _currentField = _encoding.GetBytes(_parts[_indexInParts]);
                }
                _indexInCurrentField = 0;
                _needtab = true;
            }
            return true;
        }


        private int GetBytes(byte[] bytes, int offset, int count)
        {
            int retVal = 0;
            while (count > 0)
            {
                if (!GetField())
                {
                    return retVal;
                }
                // A tab goes before every field except the first of a row, once, when copying of
                // that field begins. If the buffer has room only for the tab, the call returns 1
                // and the field's bytes follow on the next Read.
                if (_indexInParts > 0 && _indexInCurrentField == 0 && _needtab)
                {
                    _needtab = false;
                    Array.Copy(_tab, 0, bytes, offset, 1);
                    retVal++;
                    offset++;
                    count--;
                    if (count <= 0)
                    {
                        return retVal;
                    }
                }
                // Copies as much of the field as fits; the rest waits for the next pass of the
                // loop or the next Read.
                int cplen = (_currentField.Length) - _indexInCurrentField;
                int cplenret = Math.Min(count, cplen);
                Array.Copy(_currentField, _indexInCurrentField, bytes, offset, cplenret);

                _indexInCurrentField += cplenret;
                retVal += cplenret;
                offset += cplenret;
                count -= cplenret;
                cplen -= cplenret;
            }
            return retVal;
        }

        /// <summary>
        /// The parser is the only resource held. Nulling it makes a second dispose do nothing, as
        /// happens when the public Dispose runs both the base and this overload.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_parser != null)
            {
                _parser.Dispose();
                _parser = null;
            }
        }

        public new void Dispose()
        {
            base.Dispose();
            Dispose(true);
        }

        /// <summary>
        /// Returns a copy of the data row counts of each finished file, in file order, or null
        /// until the first file has been read to its end. Three files of 5, 0 and 2 rows read to
        /// the end give 5, 0, 2.
        /// </summary>
        public IList<int> GetRowsCount()
        {
            if (_rowsCount==null)
            {
                return null;
            }
            return new List<int>(_rowsCount);
        }
    }
}
