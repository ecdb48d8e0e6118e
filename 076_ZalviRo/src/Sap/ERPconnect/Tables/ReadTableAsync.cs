/*
 * Extends ERPConnect's ReadTable so that rows can be consumed while the read is still running.
 * Start queues Run on a thread-pool thread, and each package raised through IncomingPackage is
 * handed to a SapTableDataReader, which the caller reads as a DbDataReader. Start itself returns
 * once the first package has arrived or the worker has finished. A read is configured either by
 * constructor arguments or by a small XML document parsed in FromXML. Stop sets a flag that makes
 * the next package handler throw, ending Run quietly, and signals the finished event so a blocked
 * Read returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Xml;
using ZalviRo.Data.Reader;
using ERPConnect;
using ERPConnect.Utils;
using Ini = System.Collections.Specialized.StringDictionary;
using System.Runtime.CompilerServices;
using ZalviRo.dordelix.Misc;
using System.Threading;
using System.ComponentModel.Design;
using ZalviRo.Data;

namespace ZalviRo.Sap.ERPconnect.Tables
{
    /// <summary>
    /// Asynchoneous versions of ReadTable using SapTableDataReader
    /// </summary>
    public class ReadTableAsync : ReadTable
    {

        #region Methods

        /// <summary>
        /// Create an ReadTableAsync class based on a string value: the name of the table to read
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="name"></param>
        /// <param name="fields"></param>
        /// <param name="where"></param>
        /// <param name="maxRows"></param>
        /// <param name="packageSize"></param>
        /// <param name="autoStart"></param>
        public ReadTableAsync(R3Connection cnx, string name, string[] fields, string[] where, int maxRows, int packageSize = 10000, bool autoStart = true)
            : base(cnx)
        {

            // PackageSize is assigned before createDataReader, which may start the read
            // immediately when autoStart is true.
            this.PackageSize = packageSize;

            this.Options = new List<string>();

            createDataReader(cnx, name, fields, where, maxRows, packageSize, autoStart);
        }

        /// <summary>
        /// Alternatively create an ReadTableAsync class using XML
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="xml"></param>
        /// <param name="autoStart"></param>
        /// <returns></returns>
        public static ReadTableAsync FromXML(R3Connection cnx, string xml, bool autoStart = true)
        {
            IList<string> fields, where, options;
            int maxRows;
            int packageSize;

            string name = parseXml(xml, out fields, out where, out maxRows, out packageSize, out options);

            // Criteria after the first are prefixed with " AND ", so ["A = 1", "B = 2"] becomes
            // ["A = 1", " AND B = 2"] before each entry reaches AddCriteria.
            var newWhere = new List<string>();
            if (null != where)
            {
                bool first = true;
                foreach (string wh in where)
                {
                    string and_ = string.Empty;
                    if (first)
                        first = false;
                    else
                    {
                        and_ = " AND ";
                    }
                    newWhere.Add(and_ + wh);
                }
                where = newWhere;
            }
            // autoStart is forced to false so that the all-fields request and the options below
            // are applied before the worker thread runs Run.
            ReadTableAsync reader = new ReadTableAsync(cnx, name, fields == null ? null : fields.ToArray(), where == null ? null : where.ToArray(), maxRows, packageSize, false);
            // Runs after the constructor and before the read is started below, only when no field
            // selection was given.
            if (null == fields)
                reader.RetrieveAllFieldsOfTable();
            if (null != options)
                reader.Options = options;
            if (autoStart)
                reader.Start();
            return reader;
        }

        /// <summary>
        /// Starts the QueryRun thread.
        /// </summary>
        public DbDataReader Start()
        {
            int waitResult;
            // wcb doubles as a started flag. Only the first call queues the worker; later calls
            // just wait on the same events and return the same reader.
            if (wcb == null)
            {
                var rt2ThrData = new ReadTable2ThreadData
                {
                    DataReader = this.dataReader,
                    Reader = this,
                };
                wcb = new WaitCallback(this.readTable2Thread);
                ThreadPool.QueueUserWorkItem(wcb, rt2ThrData);
            }

            EventWaitHandle[] tab =
            {
                this.dataReader.AtLeastOneDTReceived,
                this.dataReader.FinishedEvent,
            };
            // WaitAny reports the lowest signalled index, but both events may be set by the time
            // it returns. Checking AtLeastOneDTReceived again makes a finish that came with data
            // count as success.
            waitResult = EventWaitHandle.WaitAny(tab);
            if (1 == waitResult && this.dataReader.AtLeastOneDTReceived.WaitOne(0))
                waitResult = 0;
            switch (waitResult)
            {
                case 0:
                    return this.dataReader;
                // Finished without any package: the worker's exception is rethrown, or null is
                // returned when no package arrived.
                case 1:
                    if (this.dataReader.LastException != null) throw dataReader.LastException; else return null;
                default:
                    throw new ApplicationException("EventWaitHandle.WaitAny(tab) failed.");
            }
        }

        public void Stop()
        {
            // The flag only takes effect in reader_IncomingPackage, at the next package. Setting
            // FinishedEvent wakes a consumer blocked in Read or Start right away.
            this.stopAsap = true;
            if (null != this.dataReader)
                this.dataReader.FinishedEvent.Set();
        }

        #endregion //Methods

        #region Internal methods

        private static string parseXml(string xml, out IList<string> fields, out IList<string> where, out int maxRows, out int packageSize, out IList<string> options)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Defaults when the elements are absent: maxRows 0 and packageSize 10000.
            maxRows = 0;
            packageSize = 10000;
            // The table name comes from the first f element. getXmlValues returns null when there
            // is none, so indexing it fails; the element is required.
            var name = getXmlValues(doc, "f")[0];
            fields = getXmlValues(doc, "s");
            // A single s element containing "*" means all fields. FromXML turns the resulting null
            // into a RetrieveAllFieldsOfTable call.
            if (null != fields && 1 == fields.Count && "*" == fields[0])
                fields = null;
            where = getXmlValues(doc, "w");
            var str = getXmlValue(doc, "l");
            // int.Parse throws FormatException for a non-numeric l or p value.
            if (null != str)
                maxRows = int.Parse(str);
            str = getXmlValue(doc, "p");
            if (null != str)
                packageSize = int.Parse(str);
            options = getXmlValues(doc, "o");
            return name;
        }

        static private IList<string> getXmlValues(XmlDocument doc, string nodeName)
        {
            // Only direct children of the root d element are matched. No match gives null rather
            // than an empty list, and callers test for that.
            var nodes = doc.SelectNodes("/d/" + nodeName);
            if (0 == nodes.Count)
                return null;
            var values = new List<string>();
            foreach (XmlNode node in nodes)
                values.Add(node.InnerText);
            return values;
        }

        static private string getXmlValue(XmlDocument doc, string nodeName)
        {
            var node = doc.SelectSingleNode("/d/" + nodeName);
            if (null == node)
                return null;
            return node.InnerText;
        }

        class ReadTable2ThreadData
        {
            public Exception Exception { get; set; }

            public ReadTable Reader { get; set; }

            public SapTableDataReader DataReader { get; set; }
        }

        /// <summary>
        /// Sample of the format parseXml reads: s for fields, f for the table, one w per criterion,
        /// l for the row limit and p for the package size. o elements, absent here, become Options.
        /// </summary>
        static string exampleXml = @"
<d>
<s>*</s>
<f>RSDAREA</f>
<w>OBJVERS IN ('A', 'D')</w>
<w>INFOAREA_P = ''</w>
<l>1000</l>
<p>10000</p>
</d>
";

        public IList<string> Options { get; set; }

        private void createDataReader(R3Connection cnx, string name, string[] fields, string[] where, int maxRows, int packageSize, bool autoStart)
        {
            if (null != fields)
                foreach (string field in fields)
                {
                    // Each entry may hold several names separated by commas or semicolons. "MANDT,
                    // MATNR;;" yields MANDT and MATNR, with blanks trimmed and empty pieces
                    // dropped.
                    var spl = field.Split(new char[] { ',', ';' });
                    foreach (string s1 in spl)
                    {
                        string s = s1.Trim();
                        if (!string.IsNullOrEmpty(s))
                            AddField(s);
                    }
                }
            if (null != where)
                foreach (string wh in where)
                    AddCriteria(wh);
            this.TableName = name;
            // A negative maxRows leaves RowCount unset.
            if (maxRows >= 0)
                RowCount = maxRows;

            // The data reader must exist before Start, which waits on its events and passes it to
            // the worker.
            dataReader = new SapTableDataReader();
            if (autoStart)
                Start();
        }

        private void readTable2Thread(object obj)
        {
            ReadTable2ThreadData readerData = (ReadTable2ThreadData)obj;

            try
            {
                // Package events are switched on and the handler attached before Run, which blocks
                // this thread until the whole read completes or throws.
                this.RaiseIncomingPackageEvent = true;
                this.IncomingPackage += new ReadTable.OnIncomingPackage(reader_IncomingPackage);
                this.Run();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Stored on the data reader so that Start, Read and GetSchemaTable rethrow it on
                // the consumer thread.
                this.dataReader.SetLastException(ex);
                readerData.Exception = ex;
            }
            finally
            {
                // Set in every outcome, so waiters on FinishedEvent never hang after the worker
                // stops.
                this.dataReader.FinishedEvent.Set();
            }
        }

        private void reader_IncomingPackage(ReadTable Sender, DataTable PackageResult)
        {
            var rt = Sender as ReadTableAsync;

            // Throwing from the handler is what aborts Run; readTable2Thread catches the exception
            // silently.
            if (this.stopAsap)
                throw new OperationCanceledException();
            // COUNT holds the row count of the latest package, not a running total.
            this.COUNT = PackageResult.Rows.Count;
            ZalviRo.dordelix.Misc.Helper.OutputDebugString("package (" + this.COUNT.ToString() + " rows)\n");
            // Runs on the worker thread and may block in AddDataTable until the consumer has taken
            // the previous package, which paces the SAP read to the reader.
            rt.dataReader.AddDataTable(PackageResult);
        }

        #endregion //Internal methods

        #region Class members

        private WaitCallback wcb;
        private SapTableDataReader dataReader;
        /// <summary>
        /// Written by Stop and read on the worker thread in reader_IncomingPackage.
        /// </summary>
        private bool stopAsap;

        public System.Exception LastEeception;
        public int COUNT;

        public DbDataReader DataReader
        {
            get { return dataReader; }
        }

        #endregion //Class members
    }
}
