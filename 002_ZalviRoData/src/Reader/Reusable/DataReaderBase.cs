/*
 * Hands out readers for one named table from a provider, optionally caching the rows. A reusable
 * request loads the provider's rows into the shared DataTable once, then serves each call a new
 * reader over it. A non-reusable request with no cached table asks the provider for a fresh
 * reader. When IdName is set, each reader is wrapped in DataReaderWithAutomaticID with IdName and
 * IdOrdinal.
 */
using System;
using System.Data;
namespace ZalviRo.Data.Reader.Reusable
{
    public class DataReaderBase : IReusableDataReader 
    {
        protected System.Data.DataTable dt;
        private IDataReaderProvider iDataReaderProvider;
        private string tableName;

        public int IdOrdinal { get; set; }
        public string IdName { get; set; }

        public bool DisableReusability { get; set; }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        private bool used;

        public DataReaderBase(string tableName, IDataReaderProvider iDataReaderProvider)
        {
            this.tableName = tableName;
            this.iDataReaderProvider = iDataReaderProvider;
        }

        public IDataReader GetDataReader(bool reusable)
        {

            // With reusability disabled, any reusable request after an earlier call of either kind
            // throws.
            if (reusable && DisableReusability && used)
            {
                throw new Exception("Reusability has been disabled for this instance of ZalviRo.Data.Reader.Reusable.IDataReader, and the underlying IDataReader has already been used.");
            }


            // Example: calling with false and then with true reads the provider twice, once
            // directly and once to fill dt. After that, both kinds of call read dt.
            if (reusable && dt == null && !DisableReusability)
            {
                var dataReaderInnerTable = this.iDataReaderProvider.GetDataReader();

                dt = new System.Data.DataTable();

                // Load consumes the inner reader, so it is closed right after, and only the table
                // is kept.
                dt.Load(dataReaderInnerTable);
                dataReaderInnerTable.Close();
            }

            used = true;

            if (dt != null)
            {
                if (IdName == null)
                {
                    return dt.CreateDataReader();
                }
                else
                {
                    return new DataReaderWithAutomaticID(dt.CreateDataReader(), IdName, IdOrdinal);
                }
            }
            else
            {
                if (IdName == null)
                {
                    return this.iDataReaderProvider.GetDataReader();
                }
                else
                {
                    return new DataReaderWithAutomaticID(this.iDataReaderProvider.GetDataReader(), IdName, IdOrdinal);
                }
            }
        }



    }
}
