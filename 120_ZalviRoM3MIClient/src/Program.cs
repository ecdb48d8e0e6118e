/*
 * Holds one record from MetadataReader.LstPrograms: the MINM, MIDS, VERS and CHID strings, stored
 * as the connection returned them with no validation.
 */
namespace ZalviRo.M3.MI.Client
{
    public class Program : ZalviRo.M3.MI.Client.IProgram
    {
        public string MINM
        {
            get;
            set;
        }
        public string MIDS
        {
            get;
            set;
        }
        public string VERS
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
