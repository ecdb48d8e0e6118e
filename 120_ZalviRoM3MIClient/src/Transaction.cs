/*
 * Holds one record from MetadataReader.LstTransactions, with one string property for each field
 * read there under the same name. Values are stored exactly as the connection returned them;
 * nothing is parsed or validated, so SIMU, PRFI and PRFO stay strings.
 */
namespace ZalviRo.M3.MI.Client
{
    public class Transaction : ZalviRo.M3.MI.Client.ITransaction
    {
        public string MINM
        {
            get;
            set;
        }
        public string TRNM
        {
            get;
            set;
        }
        public string SIMU
        {
            get;
            set;
        }
        public string TRDS
        {
            get;
            set;
        }
        public string VERS
        {
            get;
            set;
        }
        public string PRFI
        {
            get;
            set;
        }
        public string PRFO
        {
            get;
            set;
        }
        public string CHID
        {
            get;
            set;
        }
    }
}
