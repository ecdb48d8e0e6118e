// Part of the stand-in for BigQuery (see BigqueryService.cs): the files it keeps and the jobs it runs.
// Under the root folder: <project>/<dataset>/ is a dataset (_dataset.json its description),
// <project>/<dataset>/<table>.table.json a table (its description, schema and rows), and
// <project>/_jobs/<job>.json a job. Load jobs read CSV (gzip or plain) the way BigQuery does
// (delimiter, quote, leading rows to skip, quoted newlines) into the table's schema, with its create
// and write dispositions; copy jobs copy rows; query jobs run a plain SELECT (columns, * or COUNT(*),
// FROM one table, WHERE comparisons joined by AND, LIMIT) and keep the result in
// <project>/_query_results/<job>.table.json. Jobs run when inserted, so they are DONE at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Google.Apis.Bigquery.v2.Data;
using Newtonsoft.Json;

namespace Google.Apis.Bigquery.v2
{
    public class StandInStore
    {
        private static readonly object fileLock = new object();
        private const string JobsFolder = "_jobs", QueryResultsDataset = "_query_results", TableSuffix = ".table.json";

        private class StoredTable
        {
            public Table Table { get; set; }
            public List<string[]> Rows { get; set; }
        }

        private class BigQueryError : Exception
        {
            public string Reason { get; private set; }
            public BigQueryError(string reason, string message) : base(message) { Reason = reason; }
        }

        public StandInStore(string root)
        {
            Root = root;
            Directory.CreateDirectory(root);
        }

        public string Root { get; private set; }

        #region projects, datasets, tables
        public ProjectList ListProjects()
        {
            var list = Directory.GetDirectories(Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)
                .Select(p => new ProjectList.ProjectsData { Id = p, Kind = "bigquery#project", FriendlyName = p, ProjectReference = new ProjectReference { ProjectId = p } }).ToList();
            return new ProjectList { Projects = list, TotalItems = list.Count };
        }

        public DatasetList ListDatasets(string projectId)
        {
            string folder = Path.Combine(Root, projectId);
            var list = new List<DatasetList.DatasetsData>();
            if (Directory.Exists(folder))
            {
                foreach (var d in Directory.GetDirectories(folder).Select(Path.GetFileName).Where(n => !n.StartsWith("_")).OrderBy(n => n, StringComparer.Ordinal))
                {
                    var ds = readDataset(projectId, d);
                    list.Add(new DatasetList.DatasetsData { Id = ds.Id, Kind = ds.Kind, DatasetReference = ds.DatasetReference, FriendlyName = ds.FriendlyName });
                }
            }
            return new DatasetList { Datasets = list, Kind = "bigquery#datasetList" };
        }

        public Dataset InsertDataset(string projectId, Dataset body)
        {
            string datasetId = body.DatasetReference.DatasetId;
            lock (fileLock)
            {
                string folder = datasetFolder(projectId, datasetId);
                if (Directory.Exists(folder)) throw apiError(HttpStatusCode.Conflict, "duplicate", "Already Exists: Dataset " + projectId + ":" + datasetId);
                Directory.CreateDirectory(folder);
                body.Id = projectId + ":" + datasetId;
                body.Kind = "bigquery#dataset";
                body.DatasetReference.ProjectId = projectId;
                body.CreationTime = body.LastModifiedTime = nowMs();
                File.WriteAllText(Path.Combine(folder, "_dataset.json"), JsonConvert.SerializeObject(body));
                return body;
            }
        }

        public void DeleteDataset(string projectId, string datasetId)
        {
            lock (fileLock)
            {
                string folder = datasetFolder(projectId, datasetId);
                if (!Directory.Exists(folder)) throw notFound("Dataset " + projectId + ":" + datasetId);
                if (Directory.GetFiles(folder, "*" + TableSuffix).Length > 0)
                    throw apiError(HttpStatusCode.BadRequest, "resourceInUse", "Dataset " + projectId + ":" + datasetId + " is still in use");
                Directory.Delete(folder, true);
            }
        }

        public TableList ListTables(string projectId, string datasetId)
        {
            readDataset(projectId, datasetId);
            var list = Directory.GetFiles(datasetFolder(projectId, datasetId), "*" + TableSuffix)
                .Select(f => Path.GetFileName(f).Substring(0, Path.GetFileName(f).Length - TableSuffix.Length)).OrderBy(n => n, StringComparer.Ordinal)
                .Select(t => new TableList.TablesData
                {
                    Id = projectId + ":" + datasetId + "." + t, Kind = "bigquery#table", Type = "TABLE",
                    TableReference = new TableReference { ProjectId = projectId, DatasetId = datasetId, TableId = t }
                }).ToList();
            return new TableList { Tables = list, TotalItems = list.Count, Kind = "bigquery#tableList" };
        }

        public Table GetTable(string projectId, string datasetId, string tableId)
        {
            return readTable(projectId, datasetId, tableId).Table;
        }

        public void DeleteTable(string projectId, string datasetId, string tableId)
        {
            lock (fileLock)
            {
                readTable(projectId, datasetId, tableId);
                File.Delete(tableFile(projectId, datasetId, tableId));
            }
        }

        public TableDataList ListRows(string projectId, string datasetId, string tableId, string pageToken, long? maxResults)
        {
            var t = readTable(projectId, datasetId, tableId);
            int start = string.IsNullOrEmpty(pageToken) ? 0 : int.Parse(pageToken, CultureInfo.InvariantCulture);
            int count = (int)Math.Min(maxResults ?? int.MaxValue, t.Rows.Count - start);
            return new TableDataList
            {
                Kind = "bigquery#tableDataList",
                TotalRows = t.Rows.Count.ToString(CultureInfo.InvariantCulture),
                Rows = toTableRows(t.Rows.Skip(start).Take(count)),
                PageToken = start + count < t.Rows.Count ? (start + count).ToString(CultureInfo.InvariantCulture) : null
            };
        }
        #endregion

        #region jobs
        public Job GetJob(string projectId, string jobId)
        {
            string file = Path.Combine(Root, projectId, JobsFolder, jobId + ".json");
            lock (fileLock)
            {
                if (!File.Exists(file)) throw notFound("Job " + projectId + ":" + jobId);
                return JsonConvert.DeserializeObject<Job>(File.ReadAllText(file));
            }
        }

        public JobList ListJobs(string projectId)
        {
            string folder = Path.Combine(Root, projectId, JobsFolder);
            var jobs = new List<Job>();
            lock (fileLock)
            {
                if (Directory.Exists(folder))
                    jobs = Directory.GetFiles(folder, "*.json").Select(f => JsonConvert.DeserializeObject<Job>(File.ReadAllText(f))).ToList();
            }
            return new JobList
            {
                Jobs = jobs.OrderByDescending(j => long.Parse(j.Statistics.CreationTime, CultureInfo.InvariantCulture)).Select(j => new JobList.JobsData
                {
                    Id = j.Id, Kind = j.Kind, State = j.Status.State, JobReference = j.JobReference, Configuration = j.Configuration,
                    ErrorResult = j.Status.ErrorResult, Status = j.Status, Statistics = j.Statistics
                }).ToList()
            };
        }

        /// <summary>Runs a load (with its data), copy or query job to its end and keeps it.</summary>
        public Job RunJob(string projectId, Job job, byte[] data)
        {
            if (job.JobReference == null) job.JobReference = new JobReference();
            job.JobReference.ProjectId = projectId;
            if (string.IsNullOrEmpty(job.JobReference.JobId)) job.JobReference.JobId = "job_" + Guid.NewGuid().ToString("N");
            lock (fileLock)
            {
                if (File.Exists(Path.Combine(Root, projectId, JobsFolder, job.JobReference.JobId + ".json")))
                    throw apiError(HttpStatusCode.Conflict, "duplicate", "Already Exists: Job " + projectId + ":" + job.JobReference.JobId);
                job.Id = projectId + ":" + job.JobReference.JobId;
                job.Kind = "bigquery#job";
                job.Statistics = new JobStatistics { CreationTime = nowMs(), StartTime = nowMs() };
                job.Status = new JobStatus { State = "DONE" };
                try
                {
                    if (job.Configuration.Load != null) runLoad(job, data);
                    else if (job.Configuration.Copy != null) runCopy(job);
                    else if (job.Configuration.Query != null) runQuery(job);
                    else throw new BigQueryError("invalid", "Job configuration has no load, copy or query");
                }
                catch (BigQueryError e)
                {
                    job.Status.ErrorResult = new ErrorProto { Reason = e.Reason, Message = e.Message };
                    job.Status.Errors = new List<ErrorProto> { job.Status.ErrorResult };
                }
                job.Statistics.EndTime = nowMs();
                Directory.CreateDirectory(Path.Combine(Root, projectId, JobsFolder));
                File.WriteAllText(Path.Combine(Root, projectId, JobsFolder, job.JobReference.JobId + ".json"), JsonConvert.SerializeObject(job));
                return job;
            }
        }

        public QueryResponse Query(string projectId, QueryRequest request)
        {
            var job = new Job
            {
                Configuration = new JobConfiguration
                {
                    DryRun = request.DryRun,
                    Query = new JobConfigurationQuery { Query = request.Query, DefaultDataset = request.DefaultDataset, UseQueryCache = request.UseQueryCache }
                }
            };
            job = RunJob(projectId, job, null);
            if (job.Status.ErrorResult != null)
                throw apiError(HttpStatusCode.BadRequest, job.Status.ErrorResult.Reason, job.Status.ErrorResult.Message);
            var r = GetQueryResults(projectId, job.JobReference.JobId, null, request.MaxResults);
            return new QueryResponse
            {
                JobReference = job.JobReference, JobComplete = true, TotalRows = r.TotalRows, Rows = r.Rows, Schema = r.Schema,
                PageToken = r.PageToken, CacheHit = false, TotalBytesProcessed = job.Statistics.Query.TotalBytesProcessed
            };
        }

        public GetQueryResultsResponse GetQueryResults(string projectId, string jobId, string pageToken, long? maxResults)
        {
            var job = GetJob(projectId, jobId);
            if (job.Configuration.Query == null) throw apiError(HttpStatusCode.BadRequest, "invalid", "Job " + projectId + ":" + jobId + " is not a query");
            if (job.Status.ErrorResult != null) throw apiError(HttpStatusCode.BadRequest, job.Status.ErrorResult.Reason, job.Status.ErrorResult.Message);
            var dest = job.Configuration.Query.DestinationTable;
            var table = readTable(dest.ProjectId, dest.DatasetId, dest.TableId);
            var rows = ListRows(dest.ProjectId, dest.DatasetId, dest.TableId, pageToken, maxResults);
            return new GetQueryResultsResponse
            {
                JobReference = job.JobReference, JobComplete = true, TotalRows = rows.TotalRows, Rows = rows.Rows,
                Schema = table.Table.Schema, PageToken = rows.PageToken, CacheHit = false
            };
        }

        private void runLoad(Job job, byte[] data)
        {
            var cfg = job.Configuration.Load;
            var dest = cfg.DestinationTable;
            if (data == null) throw new BigQueryError("invalid", "A load job needs its data");
            if (!string.IsNullOrEmpty(cfg.SourceFormat) && cfg.SourceFormat != "CSV") throw new BigQueryError("invalid", "Source format " + cfg.SourceFormat + " is not supported");
            if (data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b)
            {
                using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                using (var plain = new MemoryStream()) { gz.CopyTo(plain); data = plain.ToArray(); }
            }
            string delimiter = cfg.FieldDelimiter ?? ",";
            if (delimiter == "\\t") delimiter = "\t";
            char? quote = cfg.Quote == null ? '"' : cfg.Quote.Length == 0 ? (char?)null : cfg.Quote[0];
            var records = parseCsv(Encoding.UTF8.GetString(data), delimiter[0], quote, cfg.AllowQuotedNewlines ?? false).Skip(cfg.SkipLeadingRows ?? 0).ToList();

            StoredTable table = tryReadTable(dest.ProjectId, dest.DatasetId, dest.TableId);
            IList<TableFieldSchema> fields = cfg.Schema != null && cfg.Schema.Fields != null ? cfg.Schema.Fields : table == null ? null : table.Table.Schema.Fields;
            if (fields == null) throw new BigQueryError("invalid", "No schema specified on job or table.");
            var rows = records.Select((r, i) => convertRow(r, fields, i + 1 + (cfg.SkipLeadingRows ?? 0))).ToList();

            table = writeRows(dest, fields, table, rows, cfg.CreateDisposition, cfg.WriteDisposition);
            job.Statistics.Load = new JobStatistics3
            {
                InputFiles = "1", InputFileBytes = data.Length.ToString(CultureInfo.InvariantCulture),
                OutputRows = rows.Count.ToString(CultureInfo.InvariantCulture), OutputBytes = numBytes(fields, rows).ToString(CultureInfo.InvariantCulture)
            };
        }

        private void runCopy(Job job)
        {
            var cfg = job.Configuration.Copy;
            var source = readTable(cfg.SourceTable.ProjectId, cfg.SourceTable.DatasetId, cfg.SourceTable.TableId);
            var dest = cfg.DestinationTable;
            writeRows(dest, source.Table.Schema.Fields, tryReadTable(dest.ProjectId, dest.DatasetId, dest.TableId), source.Rows, cfg.CreateDisposition, cfg.WriteDisposition);
        }

        private void runQuery(Job job)
        {
            var cfg = job.Configuration.Query;
            var m = Regex.Match(cfg.Query ?? string.Empty,
                @"^\s*SELECT\s+(?<cols>.+?)\s+FROM\s+(?<from>\[[^\]]+\]|`[^`]+`|[\w\-.:]+)(\s+WHERE\s+(?<where>.+?))?(\s+LIMIT\s+(?<limit>\d+))?\s*;?\s*$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) throw new BigQueryError("invalidQuery", "Only SELECT ... FROM table [WHERE ...] [LIMIT n] is understood here: " + cfg.Query);

            // Table: [project:dataset.table], `project.dataset.table`, dataset.table or table (default dataset).
            string from = m.Groups["from"].Value.Trim('[', ']', '`');
            string p = job.JobReference.ProjectId, d = cfg.DefaultDataset == null ? null : cfg.DefaultDataset.DatasetId;
            if (cfg.DefaultDataset != null && !string.IsNullOrEmpty(cfg.DefaultDataset.ProjectId)) p = cfg.DefaultDataset.ProjectId;
            int colon = from.IndexOf(':');
            if (colon >= 0) { p = from.Substring(0, colon); from = from.Substring(colon + 1); }
            var parts = from.Split('.');
            if (parts.Length == 3) { p = parts[0]; d = parts[1]; } else if (parts.Length == 2) d = parts[0];
            if (d == null) throw new BigQueryError("invalidQuery", "Table name \"" + from + "\" missing dataset while no default dataset is set in the request.");
            var source = tryReadTable(p, d, parts[parts.Length - 1]);
            if (source == null) throw new BigQueryError("notFound", "Not found: Table " + p + ":" + d + "." + parts[parts.Length - 1]);
            var fields = source.Table.Schema.Fields;

            IEnumerable<string[]> rows = source.Rows;
            if (m.Groups["where"].Success)
            {
                foreach (string cond in Regex.Split(m.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                    rows = rows.Where(condition(cond, fields)).ToList();
            }
            if (m.Groups["limit"].Success) rows = rows.Take(int.Parse(m.Groups["limit"].Value, CultureInfo.InvariantCulture));

            // Columns: *, COUNT(*) or field names, each with an optional alias.
            var outFields = new List<TableFieldSchema>();
            var picks = new List<Func<List<string[]>, int, string>>();
            foreach (string c in m.Groups["cols"].Value.Split(','))
            {
                var cm = Regex.Match(c.Trim(), @"^(?<e>.+?)(\s+AS\s+(?<a>\w+))?$", RegexOptions.IgnoreCase);
                string e = cm.Groups["e"].Value.Trim(), alias = cm.Groups["a"].Success ? cm.Groups["a"].Value : null;
                if (e == "*")
                {
                    for (int i = 0; i < fields.Count; i++) { int k = i; outFields.Add(fields[i]); picks.Add((all, r) => all[r][k]); }
                }
                else if (Regex.IsMatch(e, @"^COUNT\s*\(\s*\*\s*\)$", RegexOptions.IgnoreCase))
                {
                    outFields.Add(new TableFieldSchema { Name = alias ?? "f0_", Type = "INTEGER", Mode = "NULLABLE" });
                    picks.Add((all, r) => all.Count.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    int k = fieldIndex(fields, e);
                    outFields.Add(new TableFieldSchema { Name = alias ?? fields[k].Name, Type = fields[k].Type, Mode = fields[k].Mode });
                    picks.Add((all, r) => all[r][k]);
                }
            }
            var matched = rows.ToList();
            bool aggregate = outFields.Count > 0 && picks.Count == 1 && Regex.IsMatch(m.Groups["cols"].Value.Trim(), @"^COUNT", RegexOptions.IgnoreCase);
            var result = aggregate ? new List<string[]> { new[] { picks[0](matched, 0) } }
                : Enumerable.Range(0, matched.Count).Select(r => picks.Select(pick => pick(matched, r)).ToArray()).ToList();

            cfg.DestinationTable = new TableReference { ProjectId = job.JobReference.ProjectId, DatasetId = QueryResultsDataset, TableId = job.JobReference.JobId };
            Directory.CreateDirectory(datasetFolder(job.JobReference.ProjectId, QueryResultsDataset));
            writeRows(cfg.DestinationTable, outFields, null, job.Configuration.DryRun == true ? new List<string[]>() : result, "CREATE_IF_NEEDED", "WRITE_TRUNCATE");
            job.Statistics.Query = new JobStatistics2 { CacheHit = false, TotalBytesProcessed = numBytes(fields, source.Rows).ToString(CultureInfo.InvariantCulture) };
        }

        private static Func<string[], bool> condition(string cond, IList<TableFieldSchema> fields)
        {
            var m = Regex.Match(cond.Trim(), @"^(?<f>[\w\[\]`.]+)\s*(?<op>IS\s+NOT\s+NULL|IS\s+NULL|<=|>=|<>|!=|=|<|>)\s*(?<v>.*)$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new BigQueryError("invalidQuery", "Condition not understood: " + cond);
            int k = fieldIndex(fields, m.Groups["f"].Value);
            string op = Regex.Replace(m.Groups["op"].Value.ToUpperInvariant(), @"\s+", " ");
            if (op == "IS NULL") return r => r[k] == null;
            if (op == "IS NOT NULL") return r => r[k] != null;
            string v = m.Groups["v"].Value.Trim();
            if (v.Length >= 2 && (v[0] == '\'' || v[0] == '"')) v = v.Substring(1, v.Length - 2);
            else if (v.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return r => false;
            string value = convertValue(v, fields[k], 0);
            return r =>
            {
                if (r[k] == null) return false;
                int c = compare(r[k], value, fields[k].Type);
                switch (op)
                {
                    case "=": return c == 0;
                    case "<>": case "!=": return c != 0;
                    case "<": return c < 0;
                    case ">": return c > 0;
                    case "<=": return c <= 0;
                    default: return c >= 0;
                }
            };
        }

        private static int compare(string a, string b, string type)
        {
            switch ((type ?? "STRING").ToUpperInvariant())
            {
                case "INTEGER": case "FLOAT": case "TIMESTAMP":
                    return double.Parse(a, CultureInfo.InvariantCulture).CompareTo(double.Parse(b, CultureInfo.InvariantCulture));
                default:
                    return string.CompareOrdinal(a, b);
            }
        }

        private static int fieldIndex(IList<TableFieldSchema> fields, string name)
        {
            name = name.Trim().Trim('[', ']', '`');
            if (name.Contains(".")) name = name.Substring(name.LastIndexOf('.') + 1);
            for (int i = 0; i < fields.Count; i++)
                if (string.Equals(fields[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new BigQueryError("invalidQuery", "Field '" + name + "' not found.");
        }
        #endregion

        #region rows
        /// <summary>Applies the create and write dispositions and keeps the table with its new rows.</summary>
        private StoredTable writeRows(TableReference dest, IList<TableFieldSchema> fields, StoredTable table, List<string[]> rows, string createDisposition, string writeDisposition)
        {
            if (!Directory.Exists(datasetFolder(dest.ProjectId, dest.DatasetId)))
                throw new BigQueryError("notFound", "Not found: Dataset " + dest.ProjectId + ":" + dest.DatasetId);
            if (table == null)
            {
                if (createDisposition == "CREATE_NEVER") throw new BigQueryError("notFound", "Not found: Table " + dest.ProjectId + ":" + dest.DatasetId + "." + dest.TableId);
                table = new StoredTable
                {
                    Rows = new List<string[]>(),
                    Table = new Table
                    {
                        Id = dest.ProjectId + ":" + dest.DatasetId + "." + dest.TableId, Kind = "bigquery#table", Type = "TABLE",
                        TableReference = new TableReference { ProjectId = dest.ProjectId, DatasetId = dest.DatasetId, TableId = dest.TableId },
                        Schema = new TableSchema { Fields = fields }, CreationTime = nowMs()
                    }
                };
            }
            else
            {
                if (table.Table.Schema.Fields.Count != fields.Count)
                    throw new BigQueryError("invalid", "Provided Schema does not match Table " + table.Table.Id + ". Cannot add fields.");
                if (writeDisposition == "WRITE_TRUNCATE") table.Rows.Clear();
                else if (writeDisposition != "WRITE_APPEND" && table.Rows.Count > 0)
                    throw new BigQueryError("duplicate", "Already Exists: Table " + table.Table.Id);
            }
            table.Rows.AddRange(rows);
            table.Table.NumRows = table.Rows.Count.ToString(CultureInfo.InvariantCulture);
            table.Table.NumBytes = numBytes(table.Table.Schema.Fields, table.Rows).ToString(CultureInfo.InvariantCulture);
            table.Table.LastModifiedTime = nowMs();
            File.WriteAllText(tableFile(dest.ProjectId, dest.DatasetId, dest.TableId), JsonConvert.SerializeObject(table));
            return table;
        }

        /// <summary>BigQuery's size of data: 8 bytes a number or timestamp, 1 a boolean, 2 plus the UTF-8 length a string.</summary>
        private static long numBytes(IList<TableFieldSchema> fields, IEnumerable<string[]> rows)
        {
            long n = 0;
            foreach (var r in rows)
                for (int i = 0; i < fields.Count && i < r.Length; i++)
                {
                    if (r[i] == null) continue;
                    switch ((fields[i].Type ?? "STRING").ToUpperInvariant())
                    {
                        case "INTEGER": case "FLOAT": case "TIMESTAMP": n += 8; break;
                        case "BOOLEAN": n += 1; break;
                        default: n += 2 + Encoding.UTF8.GetByteCount(r[i]); break;
                    }
                }
            return n;
        }

        private static string[] convertRow(List<string> record, IList<TableFieldSchema> fields, int line)
        {
            if (record.Count != fields.Count)
                throw new BigQueryError("invalid", "Too " + (record.Count < fields.Count ? "few" : "many") + " columns: expected " + fields.Count + " column(s) but got " + record.Count + " column(s) at line " + line + ".");
            return record.Select((v, i) => convertValue(v, fields[i], line)).ToArray();
        }

        /// <summary>An empty field is NULL; the others are checked against the field's type and kept as the API returns them.</summary>
        private static string convertValue(string v, TableFieldSchema field, int line)
        {
            if (v.Length == 0)
            {
                if (field.Mode == "REQUIRED") throw new BigQueryError("invalid", "Missing required field: " + field.Name + " at line " + line + ".");
                return null;
            }
            string type = (field.Type ?? "STRING").ToUpperInvariant();
            switch (type)
            {
                case "INTEGER":
                    long l;
                    if (long.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l.ToString(CultureInfo.InvariantCulture);
                    break;
                case "FLOAT":
                    double d;
                    if (double.TryParse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d.ToString("R", CultureInfo.InvariantCulture);
                    break;
                case "BOOLEAN":
                    string b = v.Trim().ToLowerInvariant();
                    if (b == "true" || b == "1") return "true";
                    if (b == "false" || b == "0") return "false";
                    break;
                case "TIMESTAMP":
                    DateTime t;
                    if (DateTime.TryParse(v.Trim().Replace(" UTC", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
                        return ((t - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString("0.0##E0", CultureInfo.InvariantCulture);
                    break;
                default:
                    return v;
            }
            throw new BigQueryError("invalid", "Could not parse '" + v + "' as " + type.ToLowerInvariant() + " for field " + field.Name + " at line " + line + ".");
        }

        private static IEnumerable<List<string>> parseCsv(string text, char delimiter, char? quote, bool allowQuotedNewlines)
        {
            var record = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == quote && i + 1 < text.Length && text[i + 1] == quote) { field.Append(c); i++; }
                    else if (c == quote) quoted = false;
                    else if ((c == '\n' || c == '\r') && !allowQuotedNewlines) throw new BigQueryError("invalid", "A quoted field holds a newline and quoted newlines are not allowed.");
                    else field.Append(c);
                }
                else if (quote.HasValue && c == quote && field.Length == 0) { quoted = true; any = true; }
                else if (c == delimiter) { record.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { record.Add(field.ToString()); yield return record; }
                    record = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(c); any = true; }
            }
            if (any || field.Length > 0) { record.Add(field.ToString()); yield return record; }
        }

        private static List<TableRow> toTableRows(IEnumerable<string[]> rows)
        {
            return rows.Select(r => new TableRow { F = r.Select(v => new TableCell { V = v }).ToList() }).ToList();
        }
        #endregion

        #region files
        private string datasetFolder(string projectId, string datasetId) { return Path.Combine(Root, projectId, datasetId); }
        private string tableFile(string projectId, string datasetId, string tableId) { return Path.Combine(Root, projectId, datasetId, tableId + TableSuffix); }

        private Dataset readDataset(string projectId, string datasetId)
        {
            string folder = datasetFolder(projectId, datasetId);
            lock (fileLock)
            {
                if (!Directory.Exists(folder)) throw notFound("Dataset " + projectId + ":" + datasetId);
                string file = Path.Combine(folder, "_dataset.json");
                if (File.Exists(file)) return JsonConvert.DeserializeObject<Dataset>(File.ReadAllText(file));
                // A dataset folder made by hand.
                return new Dataset { Id = projectId + ":" + datasetId, Kind = "bigquery#dataset", DatasetReference = new DatasetReference { ProjectId = projectId, DatasetId = datasetId } };
            }
        }

        private StoredTable tryReadTable(string projectId, string datasetId, string tableId)
        {
            string file = tableFile(projectId, datasetId, tableId);
            lock (fileLock)
            {
                return File.Exists(file) ? JsonConvert.DeserializeObject<StoredTable>(File.ReadAllText(file)) : null;
            }
        }

        private StoredTable readTable(string projectId, string datasetId, string tableId)
        {
            var t = tryReadTable(projectId, datasetId, tableId);
            if (t == null) throw notFound("Table " + projectId + ":" + datasetId + "." + tableId);
            return t;
        }

        private static string nowMs()
        {
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
        }

        private static GoogleApiException notFound(string what) { return apiError(HttpStatusCode.NotFound, "notFound", "Not found: " + what); }

        private static GoogleApiException apiError(HttpStatusCode status, string reason, string message)
        {
            return new GoogleApiException("bigquery", message) { HttpStatusCode = status };
        }
        #endregion
    }
}
