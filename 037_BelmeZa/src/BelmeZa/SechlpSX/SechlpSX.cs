/*
 * Holds a lazily created helper object and offers a static check of a user id and password against
 * a configured data source.
 */
using ZalviRo.Secure.ProdData;
using SECHLPSXLib;

namespace BelmeZa.SechlpSX
{
    public class SechlpSX
    {
        private IsechlpSXHelpers __isechlpSXHelpers;

        public IsechlpSXHelpers Proxy
        {
            get { return _isechlpSXHelpers; }
            set { _isechlpSXHelpers = value; }
        }

        /// <summary>
        /// Creates a sechlpSXHelpers on first read when none is set. Setting null makes the next
        /// read create a fresh one.
        /// </summary>
        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get
            {
                if (__isechlpSXHelpers == null)
                {
                    __isechlpSXHelpers = new sechlpSXHelpers();
                }
                return __isechlpSXHelpers;
            }
            set { __isechlpSXHelpers = value; }
        }

        public static bool CheckUidAndPwdWithDataSource(int delay, string configurationName, string uid, string pwd)
        {
            try
            {
                SECHLPSXLib.ID7ServerMiscToolsX misc_tools = new SECHLPSXLib.D7ServerMiscToolsX();
                // A nonzero result means the credentials were accepted. Any exception, including a
                // failure to create the object, yields false.
                return misc_tools.CheckUidAndPwdWithDataSource(delay, configurationName, uid, pwd) != 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
