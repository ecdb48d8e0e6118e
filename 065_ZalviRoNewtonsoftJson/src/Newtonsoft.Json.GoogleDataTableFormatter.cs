/*
 * Serializes tabular data from an IDataReader or DataTable into a JSON response shaped like a
 * Google Visualization data table, optionally wrapped as a JSONP call. WriteToStreamAsync drives
 * the flow. ParseTqx copies options from the Tqx string into properties, and Validate rejects
 * unsupported settings. A JsonTextWriter over the stream is then stored in _writer, and the
 * response, table, value and error helpers all write through it. WriteStartResponse leaves the
 * top-level object open, so a table or an errors array can be added before WriteEndResponse closes
 * it. Exceptions raised inside the writer block, including a preset Ex, become error responses
 * instead of propagating.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZalviRo.Core.Win32;
using Newtonsoft.Json;
using ZalviRo.Core.Exceptions;

namespace ZalviRo.Newtonsoft.Json
{
    public class GoogleDataTableFormatter
    {
        #region Fields and Properties
        private const string SupportedVersion = "0.6";
        /// <summary>
        /// Raw reqId text from Tqx, kept apart from RequestId so Validate can tell a missing reqId
        /// (null) from one that failed to parse. It is never reset, so it carries over to later
        /// calls on the same instance.
        /// </summary>
        private string _reqId;

        /// <summary>
        /// When set, WriteToStreamAsync throws it inside its try block, so the response is an error
        /// object instead of table data.
        /// </summary>
        public Exception Ex { get; set; }

        /// <summary>
        /// Controls both the extended "message" text and the "detailed_message" property, which
        /// holds the full ToString() of the exception. It is on by default.
        /// </summary>
        public bool IncludeDetailedExceptionMessage { get; set; } = true;

        /// <summary>
        /// Options as key:value pairs separated by ';'; ParseTqx reads reqId, version, out and
        /// responseHandler from it.
        /// </summary>
        public string Tqx { get; set; }

        public string Version { get; set; } = SupportedVersion;

        public string OutputFormat { get; set; } = "json";

        public bool Indented { get; set; }

        public string ResponseHandler { get; set; }

        public int? RequestId { get; set; }

        /// <summary>
        /// Writer for the current WriteToStreamAsync call. The write helpers use it and are only
        /// valid while that call's using block is open; disposal at the end of the call leaves it
        /// pointing at a closed writer.
        /// </summary>
        protected JsonTextWriter _writer;

        private static Encoding _utf8EncodingWithoutBOM = new UTF8Encoding(false);
        /// <summary>
        /// Per-CLR-type cell writers used by WriteValue(object, Type). Numbers and booleans go out
        /// as JSON literals. Types missing here (string, Guid, Char, byte[] and others) are written
        /// as value.ToString().
        /// </summary>
        private static Dictionary<Type, Action<JsonTextWriter, object>> _mapTypeToAction = new Dictionary<Type, Action<JsonTextWriter, object>>()
        {
            {typeof(Int16), (writer, value) => { writer.WriteValue(value); }},
            {typeof(Int32), (writer, value) => { writer.WriteValue(value); }},
            {typeof(Int64), (writer, value) => { writer.WriteValue(value); }},
            {typeof(Decimal), (writer, value) => { writer.WriteValue(value); }},
            {typeof(Single), (writer, value) => { writer.WriteValue(value); }},
            {typeof(Double), (writer, value) => { writer.WriteValue(value); }},
            {typeof(DateTime), (writer, value) => {
                DateTime date = (DateTime)value;
                // Month is zero-based in the JavaScript Date form, so a value in March, day 7, at
                // 14:05:09 becomes "Date(<year>,2,7,14,5,9)". Milliseconds are dropped.
                string str = string.Format("Date({0},{1},{2},{3},{4},{5})", date.Year, date.Month - 1, date.Day, date.Hour, date.Minute, date.Second);
                writer.WriteValue(str);
            } },
            {typeof(DateTimeOffset), (writer, value) => {
                DateTimeOffset date = (DateTimeOffset)value;
                // Uses the DateTimeOffset's own clock components; the offset itself is not
                // written.
                string str = string.Format("Date({0},{1},{2},{3},{4},{5})", date.Year, date.Month - 1, date.Day, date.Hour, date.Minute, date.Second);
                writer.WriteValue(str);
            } },
            {typeof(Boolean), (writer, value) => { writer.WriteValue(value); }},
            {typeof(TimeSpan), (writer, value) => {
                // Written as [hours, minutes, seconds]. Hours is the 0–23 component, so 1.02:03:04
                // becomes [2,3,4] and the days and milliseconds are lost.
                TimeSpan time = (TimeSpan)value;
                writer.WriteStartArray();
                writer.WriteValue(time.Hours);
                writer.WriteValue(time.Minutes);
                writer.WriteValue(time.Seconds);
                writer.WriteEndArray();
            } },
        };

        /// <summary>
        /// Maps a column's CLR type to the type name written in each "cols" entry. GetColumnType
        /// falls back to "string" for anything missing, including string itself and Byte.
        /// </summary>
        private static readonly Dictionary<Type, string> _columnTypes = new Dictionary<Type, string>()
        {
            {typeof(Int64), "number"},
            {typeof(Decimal), "number"},
            {typeof(Single), "number"},
            {typeof(Double), "number"},
            {typeof(Int16), "number"},
            {typeof(Int32), "number"},
            {typeof(Char), "string"},
            {typeof(Byte[]), "string"},
            {typeof(Guid), "string"},
            {typeof(System.Object), "string"},
            {typeof(Boolean), "boolean"},
            {typeof(DateTime), "datetime"},
            {typeof(DateTimeOffset), "datetime"},
            {typeof(TimeSpan), "timeofday"},
        };

        /// <summary>
        /// Text written in the "status" property for each ResponseStatus.
        /// </summary>
        private static readonly Dictionary<ResponseStatus, string> _statusValues = new Dictionary<ResponseStatus, string>()
        {
            {ResponseStatus.Success, "ok"},
            {ResponseStatus.Error, "error"},
            {ResponseStatus.Warning, "warning"}
        };
        #endregion // Fields and Properties

        #region Constructors
        public GoogleDataTableFormatter()
        {
        }

        public GoogleDataTableFormatter(Exception ex)
        {
            Ex = ex;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Picks the reader for WriteToStreamAsync. A DataTable is read through its
        /// DataTableReader. Null and every other type throw ArgumentException, which the generic
        /// catch in WriteToStreamAsync turns into an error response.
        /// </summary>
        protected virtual IDataReader GetReader(object value)
        {
            IDataReader reader;

            if (value is IDataReader)
            {
                reader = value as IDataReader;
            }
            else if (value is DataTable)
            {
                reader = (value as DataTable).CreateDataReader();
            }
            else
            {
                throw new ArgumentException("value");
            }
            return reader;
        }

        /// <summary>
        /// Splits Tqx on both ';' and ':' and pairs the pieces in order, so "reqId:5;out:json"
        /// yields reqId=5 and out=json. An odd trailing piece is ignored, a repeated key keeps its
        /// last value, and a value that contains ':' shifts every pair after it.
        /// </summary>
        private void ParseTqx()
        {
            if (!string.IsNullOrEmpty(Tqx))
            {
                var tqxSplits = Tqx.Split(new char[] { ';', ':' });
                var tqxSplitsDict = new Dictionary<string, string>();

                for (int i = 0; i < tqxSplits.Length - 1; i += 2)
                {
                    tqxSplitsDict[tqxSplits[i]] = tqxSplits[i + 1];
                }

                // The handler is accepted only as a dotted chain of identifiers made of letters,
                // digits, '_' and '$', such as "handler.setResponse". Anything else, such as
                // "f(1)", leaves ResponseHandler unchanged, and it is later written raw into the
                // output.
                if (tqxSplitsDict.ContainsKey("responseHandler") && !string.IsNullOrEmpty(tqxSplitsDict["responseHandler"])
                    && Regex.IsMatch(tqxSplitsDict["responseHandler"], @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                {
                    ResponseHandler = tqxSplitsDict["responseHandler"];
                }

                if (tqxSplitsDict.ContainsKey("reqId") && !string.IsNullOrEmpty(tqxSplitsDict["reqId"]))
                {
                    _reqId = tqxSplitsDict["reqId"];

                    int reqId = 0;
                    // A non-numeric reqId such as "abc" leaves RequestId null while _reqId is set;
                    // Validate then reports it.
                    if (int.TryParse(_reqId, out reqId))
                    {
                        RequestId = reqId;
                    }
                }

                if (tqxSplitsDict.ContainsKey("version") && !string.IsNullOrEmpty(tqxSplitsDict["version"]))
                {
                    Version = tqxSplitsDict["version"];
                }

                if (tqxSplitsDict.ContainsKey("out") && !string.IsNullOrEmpty(tqxSplitsDict["out"]))
                {
                    OutputFormat = tqxSplitsDict["out"];
                }
            }
        }

        /// <summary>
        /// Runs before the writer exists, so these exceptions reach the caller of
        /// WriteToStreamAsync instead of being written as JSON error responses.
        /// </summary>
        public void Validate()
        {
            if (!RequestId.HasValue && _reqId != null)
            {
                throw new InvalidCastException("Unable to parse reqId.");
            }

            if (this.Version != SupportedVersion)
            {
                // Version is reset before throwing, so any later response from this instance
                // reports the supported version.
                this.Version = SupportedVersion;
                throw new NotSupportedException("Protocol version not supported. Supported version is 0.6");
            }

            if (this.OutputFormat != "json")
            {
                throw new NotSupportedException("Output format not supported.");
            }
        }

        public async Task WriteToStreamAsync(object value, Stream stream)
        {
            // Parsing must come first, because Tqx can overwrite Version, OutputFormat and
            // RequestId, which Validate then checks.
            ParseTqx();
            Validate();

            Formatting formatting = Formatting.None;
            if (Indented)
            {
                formatting |= Formatting.Indented;
            }

            // Disposing the StreamWriter at the end also closes the caller's stream, so it cannot
            // be written to after this call.
            using (StreamWriter sw = new StreamWriter(stream, _utf8EncodingWithoutBOM, 1024))
            {
                using (_writer = new JsonTextWriter(sw))
                {
                    _writer.Formatting = formatting;
                    try
                    {
                        if (Ex != null)
                        {
                            // Throwing here routes a preset exception through the same catch
                            // blocks as a failure during writing.
                            throw Ex;
                        }

                        IDataReader reader = GetReader(value);
                        WriteStartResponse(ResponseStatus.Success);
                        await WriteTableAsync(reader);
                        WriteEndResponse(ResponseStatus.Success);
                        return;
                    }
                    catch (GoogleDataTableException gex)
                    {
                        WriteStartResponse(ResponseStatus.Error);
                        WriteError(gex);
                        WriteEndResponse(ResponseStatus.Error);
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.WriteUnexpectedException(ex);
                        return;
                    }
                    finally
                    {
                        // Runs on every path, before the writers are disposed.
                        OnFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Overridable hook for exceptions other than GoogleDataTableException. By default it wraps
        /// the exception so WriteError can report it.
        /// </summary>
        protected virtual void WriteUnexpectedException(Exception ex)
        {
            WriteStartResponse(ResponseStatus.Error);
            WriteError(new GoogleDataTableException(ex));
            WriteEndResponse(ResponseStatus.Error);
        }

        private bool IsJsonp()
        {
            return !string.IsNullOrWhiteSpace(this.ResponseHandler);
        }

        private string GetColumnType(Type type)
        {
            string googleType = null;
            if (_columnTypes.TryGetValue(type, out googleType))
            {
                return googleType;
            }
            return "string";
        }

        private void WriteStartResponse(ResponseStatus responseStatus)
        {
            if (this.IsJsonp())
            {
                _writer.WriteComment("ZalviRo");
                _writer.WriteRaw("\n" + this.ResponseHandler + "(");
            }

            _writer.WriteStartObject();
            _writer.WritePropertyName("version");
            _writer.WriteValue(this.Version);
            // reqId appears only when Tqx contained a numeric reqId.
            if (this.RequestId.HasValue)
            {
                _writer.WritePropertyName("reqId");
                _writer.WriteValue(this.RequestId);
            }
            _writer.WritePropertyName("status");
            _writer.WriteValue(GetStatusValue(responseStatus));
        }

        private void WriteEndResponse(ResponseStatus status)
        {
            _writer.WriteEndObject();

            if (this.IsJsonp())
            {
                _writer.WriteRaw(");");
            }
        }

        protected virtual void OnFinished()
        {
        }

        /// <summary>
        /// Same output as WriteTableAsync, but it tests nulls with IsDBNull and expects a
        /// SqlDataReader.
        /// </summary>
        private void WriteTable(IDataReader reader1)
        {
            SqlDataReader reader = reader1 as SqlDataReader;
            DataTable schemaTable = reader.GetSchemaTable();

            _writer.WritePropertyName("table");
            _writer.WriteStartObject();
            _writer.WritePropertyName("cols");
            _writer.WriteStartArray();
            foreach (DataRow dataRow in schemaTable.Rows)
            {
                string typeName = GetColumnType((Type)dataRow["DataType"]);
                if (typeName == null)
                {
                    continue;
                }
                string columnName = (string)dataRow["ColumnName"];
                _writer.WriteStartObject();
                _writer.WritePropertyName("label");
                _writer.WriteValue(columnName);
                _writer.WritePropertyName("type");
                _writer.WriteValue(typeName);
                _writer.WriteEndObject();
            }
            _writer.WriteEndArray();
            _writer.WritePropertyName("rows");
            _writer.WriteStartArray();
            int rowIndex = 0;
            while (reader.Read())
            {
                rowIndex++;
                _writer.WriteStartObject();
                _writer.WritePropertyName("c");
                _writer.WriteStartArray();
                foreach (DataRow dataRow in schemaTable.Rows)
                {
                    Type type = (Type)dataRow["DataType"];
                    int ordinal = (int)dataRow["ColumnOrdinal"];
                    _writer.WriteStartObject();
                    _writer.WritePropertyName("v");
                    if (reader.IsDBNull(ordinal))
                    {
                        _writer.WriteNull();
                    }
                    else
                    {
                        this.WriteValue(reader[ordinal], type);
                    }
                    _writer.WriteEndObject();
                }
                _writer.WriteEndArray();
                _writer.WriteEndObject();
            }
            _writer.WriteEndArray();
            _writer.WriteEndObject();
        }

        /// <summary>
        /// Writes "table": { "cols": [{label, type}...], "rows": [{ "c": [{ "v": value }...] }...]
        /// } into the already open response object. Each cell is read by the schema's
        /// ColumnOrdinal, so cells follow the order of the schema rows.
        /// </summary>
        private async Task WriteTableAsync(IDataReader reader1)
        {
            IDataReader reader = reader1;
            // The schema table has one row per result column, with DataType, ColumnName and
            // ColumnOrdinal read below.
            DataTable schemaTable = reader1.GetSchemaTable();

            _writer.WritePropertyName("table");
            _writer.WriteStartObject();
            _writer.WritePropertyName("cols");
            _writer.WriteStartArray();
            foreach (DataRow dataRow in schemaTable.Rows)
            {
                string typeName = GetColumnType((Type)dataRow["DataType"]);
                if (typeName == null)
                {
                    continue;
                }
                string columnName = (string)dataRow["ColumnName"];
                _writer.WriteStartObject();
                _writer.WritePropertyName("label");
                _writer.WriteValue(columnName);
                _writer.WritePropertyName("type");
                _writer.WriteValue(typeName);
                _writer.WriteEndObject();
            }
            _writer.WriteEndArray();

            _writer.WritePropertyName("rows");
            _writer.WriteStartArray();
            int rowIndex = 0;
            // With no rows, "rows" is written as an empty array while "cols" still lists every
            // column.
            while (reader.Read())
            {
                rowIndex++;
                _writer.WriteStartObject();
                _writer.WritePropertyName("c");
                _writer.WriteStartArray();
                foreach (DataRow dataRow in schemaTable.Rows)
                {
                    Type type = (Type)dataRow["DataType"];
                    int ordinal = (int)dataRow["ColumnOrdinal"];
                    _writer.WriteStartObject();
                    _writer.WritePropertyName("v");

                    object data = reader[ordinal];
                    // DBNull and null cells become {"v": null}; everything else goes through the
                    // type-based cell writers.
                    if (data as DBNull == DBNull.Value || data == null)
                    {
                        _writer.WriteNull();
                    }
                    else
                    {
                        this.WriteValue(data, type);
                    }

                    _writer.WriteEndObject();
                }

                _writer.WriteEndArray();
                _writer.WriteEndObject();
            }
            _writer.WriteEndArray();
            _writer.WriteEndObject();
        }

        /// <summary>
        /// Sends only the caller's line number and the message to Kernel.OutputDebugString; the
        /// captured method name and file path are not included.
        /// </summary>
        private static void TraceLine(string msg = "", [CallerMemberName] string methodName = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Kernel.OutputDebugString(lineNumber.ToString() + " " + msg + "\n");
        }

        /// <summary>
        /// Cell writer keyed by SqlDbType. Numeric, binary and text kinds are passed straight to
        /// the JSON writer. Date emits only year, zero-based month and day. Time emits [hours,
        /// minutes, seconds]. Unlisted kinds fall back to ToString().
        /// </summary>
        private void WriteValue(object value, SqlDbType dbType)
        {
            switch (dbType)
            {
                case SqlDbType.BigInt:
                case SqlDbType.Binary:
                case SqlDbType.Bit:
                case SqlDbType.Char:
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Image:
                case SqlDbType.Int:
                case SqlDbType.Money:
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Real:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallInt:
                case SqlDbType.SmallMoney:
                case SqlDbType.Text:
                case SqlDbType.TinyInt:
                case SqlDbType.VarChar:
                case SqlDbType.Xml:
                    _writer.WriteValue(value);
                    break;
                case SqlDbType.Date:
                    DateTime date = (DateTime)value;
                    string str = string.Format("Date({0},{1},{2})", date.Year, date.Month - 1, date.Day);
                    _writer.WriteValue(str);
                    break;
                case SqlDbType.DateTime:
                case SqlDbType.SmallDateTime:
                case SqlDbType.DateTime2:
                    DateTime date1 = (DateTime)value;
                    string dateText = string.Format("Date({0},{1},{2},{3},{4},{5})", date1.Year, date1.Month - 1, date1.Day, date1.Hour, date1.Minute, date1.Second);
                    _writer.WriteValue(dateText);
                    break;
                case SqlDbType.DateTimeOffset:
                    DateTimeOffset dateOffset = (DateTimeOffset)value;
                    string dateOffsetText = string.Format("Date({0},{1},{2},{3},{4},{5})", dateOffset.Year, dateOffset.Month - 1, dateOffset.Day, dateOffset.Hour, dateOffset.Minute, dateOffset.Second);
                    _writer.WriteValue(dateOffsetText);
                    break;
                case SqlDbType.Time:
                    TimeSpan time = (TimeSpan)value;
                    _writer.WriteStartArray();
                    _writer.WriteValue(time.Hours);
                    _writer.WriteValue(time.Minutes);
                    _writer.WriteValue(time.Seconds);
                    _writer.WriteEndArray();
                    break;
                case SqlDbType.Variant:
                    _writer.WriteValue(value.ToString());
                    break;
                default:
                    _writer.WriteValue(value.ToString());
                    break;
            }
        }

        /// <summary>
        /// Uses the per-type action when one exists; otherwise the value is written as its
        /// ToString() text.
        /// </summary>
        private void WriteValue(object value, Type type)
        {
            Action<JsonTextWriter, object> action;
            if (!_mapTypeToAction.TryGetValue(type, out action))
            {
                _writer.WriteValue(value.ToString());
                return;
            }
            action(_writer, value);

        }

        /// <summary>
        /// Opens "errors" as an array holding a single object, which WriteEndError closes.
        /// </summary>
        private void WriteStartError()
        {
            _writer.WritePropertyName("errors");
            _writer.WriteStartArray();
            _writer.WriteStartObject();
        }

        private void WriteEndError()
        {
            _writer.WriteEndObject();
            _writer.WriteEndArray();
        }

        /// <summary>
        /// Overridable hook for extra properties inside the error object. The default adds the full
        /// exception text, including the stack trace, when detailed messages are enabled.
        /// </summary>
        protected virtual void WriteAdditionalErrorInfo(GoogleDataTableException ex)
        {
            if (this.IncludeDetailedExceptionMessage)
            {
                _writer.WritePropertyName("detailed_message");
                _writer.WriteValue(ex.ToString());
            }
        }

        /// <summary>
        /// Writes reason and message into the single error object. The message comes from the inner
        /// exception when there is one, so a wrapped exception reports the original failure's text.
        /// </summary>
        private void WriteError(GoogleDataTableException ex)
        {
            WriteStartError();
            _writer.WritePropertyName("reason");
            _writer.WriteValue(ex.Reason.ToString());
            _writer.WritePropertyName("message");

            var originalEx = (ex.InnerException != null) ? ex.InnerException : ex;
            if (this.IncludeDetailedExceptionMessage)
            {
                // GetMessage is a ZalviRo.Core extension. Its result replaces the plain Message
                // only when detailed messages are enabled.
                _writer.WriteValue(originalEx.GetMessage(true, 5, true));
            }
            else
            {
                _writer.WriteValue(originalEx.Message);
            }
            this.WriteAdditionalErrorInfo(ex);
            WriteEndError();
        }

        /// <summary>
        /// Serializes any object with default JsonSerializer settings under a "data" property, so
        /// it must be called while the response object is open.
        /// </summary>
        private void WriteData(object data)
        {
            _writer.WritePropertyName("data");
            var x = JsonSerializer.Create();
            x.Serialize(_writer, data);
        }

        /// <summary>
        /// All three statuses are mapped; the "error" fallback only matters for a value cast
        /// outside the enum.
        /// </summary>
        private static string GetStatusValue(ResponseStatus status)
        {
            if (_statusValues.ContainsKey(status))
            {
                return _statusValues[status];
            }
            return _statusValues[ResponseStatus.Error];
        }

        /// <summary>
        /// Response outcome, translated to "ok", "warning" or "error" by GetStatusValue.
        /// </summary>
        private enum ResponseStatus
        {
            Success,
            Warning,
            Error
        }
        #endregion // Private methods
    }
}
