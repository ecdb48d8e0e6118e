/*
 * Caches RFC function definitions as XML strings in the current user's registry, so later lookups
 * skip the server round trip. Each definition is a value under a fixed base key, or under a subkey
 * of it named by the optional extra argument. The value name is the RFC name, with ",U" appended
 * for the unicode variant. GetRFCFunction reads or fills that cache, and the Forget methods remove
 * one value or a whole key so that the next call reloads from the server.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using ERPConnect;
using ZalviRo.dordelix.IO;
using System.Runtime.CompilerServices;

namespace ZalviRo.Sap.ERPconnect
{
    public class RFCPersist
    {
        public const string KeyZalviRoSapRFCDefinitions = @"SOFTWARE\DataSet\SAP\RFC\Definitions";

        /// <summary>
        /// Example: "RFC_READ_TABLE" with unicode true gives the value name "RFC_READ_TABLE,U", so
        /// unicode and non-unicode definitions are cached side by side.
        /// </summary>
        static private string makeRegCompatibleNameFromRfcName(string rfcNname, bool unicode)
        {
            if (unicode)
                return rfcNname + ",U";
            else
                return rfcNname;
        }

        /// <summary>
        /// A null or empty extra selects the base key itself. Otherwise extra becomes a subkey
        /// name, always built with unicode false, so it never gets the ",U" suffix.
        /// </summary>
        static private string getFunctionPathInRegistry(string extra)
        {
            string r;
            if (ZalviRo.dordelix.Strings.Helper.IsNullOrEmpty(extra))
                r = KeyZalviRoSapRFCDefinitions;
            else
                r = Path.Combine(RFCPersist.KeyZalviRoSapRFCDefinitions, makeRegCompatibleNameFromRfcName(extra, false));

            return r;
        }

        /// <summary>
        /// Try to return the definition of the function from the registry cache or else from the server itself and than write it to the cache.
        /// </summary>
        /// <param name="cnx">Connection</param>
        /// <param name="rfcName">Name of the rfc</param>
        /// <param name="unicode">true if the function must rfc compliant</param>
        static public RFCFunction GetRFCFunction(R3Connection cnx, string rfcName, bool unicode, string extra)
        {
            RFCFunction f;

            string keyFunction = getFunctionPathInRegistry(extra);
            string keyName = makeRegCompatibleNameFromRfcName(rfcName, unicode);
            string xml = string.Empty;
            // Any exception while opening the key, reading the value or loading the XML sends
            // control to the server path below, which then overwrites the cached value.
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(keyFunction);
                string valString = (string)key.GetValue(keyName);
                f = new RFCFunction(rfcName);
                using (StreamReader sr = new StreamReader(ZalviRo.dordelix.IO.Streams.CreateStreamFromString(valString)))
                    f.LoadFromXML(sr);
            }
            catch (Exception)
            {
                // Fetches the definition from the server and stores its XML under the same value
                // name, so the next call is served from the registry.
                f = cnx.CreateFunction(rfcName);
                xml = f.SaveToXML();
                RegistryKey functionsPath = Registry.CurrentUser.CreateSubKey(keyFunction);
                functionsPath.SetValue(keyName, xml);
            }
            //Attach the connection since it's not persisted
            f.Connection = cnx;
            return f;
        }

        static public RFCFunction GetRFCFunction(R3Connection cnx, string rfcName, bool unicode)
        {
            return GetRFCFunction(cnx, rfcName, unicode, extra: null);
        }

        static public void ForgetRFCFunction(string rfcName, bool unicode, string extra)
        {
            var functionsPath = getFunctionPathInRegistry(extra);

            string functionSubKey = makeRegCompatibleNameFromRfcName(rfcName, unicode);
            // CreateSubKey makes sure the key exists before deletion;
            // RegistryKey.DeleteValue(name) throws ArgumentException when no such value is cached.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(functionsPath);
            key.DeleteValue(functionSubKey);
        }

        static public void ForgetRFCFunction(string rfcName, bool unicode)
        {
            ForgetRFCFunction(rfcName, unicode, extra: null);
        }

        static public void ForgetAllFunctions(string extra)
        {
            var functionsPath = getFunctionPathInRegistry(extra);

            // Deletes the key and all its subkeys. With extra null or empty this is the base key,
            // which removes every cached definition, including those under any extra subkey.
            Registry.CurrentUser.DeleteSubKeyTree(functionsPath);
        }

        static public void ForgetAllFunctions()
        {
            ForgetAllFunctions(extra: null);
        }
    }
}
