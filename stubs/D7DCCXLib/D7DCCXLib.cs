// Stand-in for the report engine's connection-cache server (COM type libraries D7DCCXLib, D7DCCSXDLib,
// DDIXCOLLLib), which 027's ADO.NET provider reaches. The engine is absent; this server opens the
// managed driver that the connection's alias names and hands the SQL to it:
//   alias = "<driver class>:<configuration name>"
// where <driver class> is a driver's full .NET type name or its ProgId (a class implementing
// DDIXLib.IDdi, e.g. a DdiX). The configuration name is passed to the driver's Connect. An alias
// without a driver class goes to the driver its section of the engine's ddix2ddi.ini names (key Provider), else to
// the stand-in of the engine's SQL driver (SqlDriver.cs). What the
// engine answers itself (native date formats, "more rows", XML support) is answered here; every other
// GetInfo/SetInfo goes to the driver.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace D7DCCXLib
{
    public interface IDdi : DDIXLib.IDdi
    {
    }

    public interface ID7ConnectionCacheServer
    {
        void StartServer();
        void StopServer();
    }

    public interface ID7ConnectionCacheServer2 : ID7ConnectionCacheServer
    {
        D7ConnectionAdditionalParameters CreateAdditionalParameters(object extra);
        D7ConnectionFromCacheServerX GetConnection(D7ConnectionAdditionalParameters parameters, int timeout, string ConfigurationName, string User, string Password);
    }

    public interface ID7ConnectionCacheServer3
    {
        void Ping(object extra);
        string GetCacheInfo(string ConfigurationName, object extra);
    }

    public interface D7ConnectionAdditionalParameters
    {
    }

    public interface D7ConnectionFromCacheServerX : IDdi
    {
    }

    [CoClass(typeof(D7ConnectionCacheServerXClass))]
    public interface D7ConnectionCacheServerX : ID7ConnectionCacheServer2
    {
    }

    public class D7ConnectionAdditionalParametersClass : D7ConnectionAdditionalParameters
    {
    }

    public class D7ConnectionCacheServerXClass : D7ConnectionCacheServerX, ID7ConnectionCacheServer3
    {
        private static int openConnections;
        private bool started;

        public void StartServer() { started = true; }
        public void StopServer() { started = false; }

        public void Ping(object extra)
        {
            if (!started)
                throw new COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
        }

        public string GetCacheInfo(string ConfigurationName, object extra)
        {
            return "<cache><connections>" + openConnections + "</connections></cache>";
        }

        public D7ConnectionAdditionalParameters CreateAdditionalParameters(object extra)
        {
            return new D7ConnectionAdditionalParametersClass();
        }

        public D7ConnectionFromCacheServerX GetConnection(D7ConnectionAdditionalParameters parameters, int timeout, string ConfigurationName, string User, string Password)
        {
            var connection = new D7ConnectionFromCacheServerXClass();
            connection.Connect(ConfigurationName, User, Password);
            System.Threading.Interlocked.Increment(ref openConnections);
            return connection;
        }
    }

    /// <summary>
    /// One connection of the server: the managed driver named by the alias.
    /// </summary>
    public class D7ConnectionFromCacheServerXClass : D7ConnectionFromCacheServerX
    {
        private DDIXLib.IDdi driver;

        /// <summary>
        /// Creates the driver class given by its full type name or ProgId, from the loaded assemblies
        /// (and the assemblies beside this one).
        /// </summary>
        public static DDIXLib.IDdi CreateDriver(string driverName)
        {
            Type type = Type.GetType(driverName, false);
            if (type == null)
            {
                var dir = System.IO.Path.GetDirectoryName(typeof(D7ConnectionFromCacheServerXClass).Assembly.Location);
                foreach (var file in System.IO.Directory.GetFiles(dir, "*.dll"))
                {
                    try { System.Reflection.Assembly.LoadFrom(file); } catch (Exception) { }
                }
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => !t.IsAbstract && typeof(DDIXLib.IDdi).IsAssignableFrom(t)
                        && (t.FullName == driverName || t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == driverName)));
            }
            if (type == null)
                throw new COMException("Driver not found: " + driverName);
            return (DDIXLib.IDdi)Activator.CreateInstance(type);
        }

        public void Connect(string ConfigurationName, string User, string Password)
        {
            int colon = ConfigurationName.IndexOf(':');
            // an alias of the engine's configuration: its managed driver is the Provider of its section in ddix2ddi.ini
            string provider = colon > 0 ? null : new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni("ddix2ddi.ini").GetProfileString(ConfigurationName, "Provider", string.Empty);
            if (!string.IsNullOrEmpty(provider))
            {
                driver = CreateDriver(provider);
                driver.Connect(ConfigurationName, User, Password);
                return;
            }
            if (colon <= 0)
            {
                // an alias naming no managed driver: the engine's own SQL driver (SqlDriver.cs)
                driver = new SqlDriver();
                driver.Connect(ConfigurationName, User, Password);
                return;
            }
            driver = CreateDriver(ConfigurationName.Substring(0, colon));
            driver.Connect(ConfigurationName.Substring(colon + 1), User, Password);
        }

        public bool FirstData(string SQL) { return driver.FirstData(SQL); }
        public string GetData(short Index) { return driver.GetData(Index); }
        public bool NextData() { return driver.NextData(); }
        public short GetFieldCount() { return driver.GetFieldCount(); }
        public void SetQuietMode(bool bQuietMode) { driver.SetQuietMode(bQuietMode); }
        public int FirstTable(string Mask) { return driver.FirstTable(Mask); }
        public void AbortIntegration() { driver.AbortIntegration(); }
        public int FirstColumn(string Name) { return driver.FirstColumn(Name); }
        public int ExecDirect(string SQL) { return driver.ExecDirect(SQL); }

        public string Describe(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            return driver.Describe(nField, out Type, out Len, out Dec, out Null);
        }

        public object GetInfo(short Info, uint dwReserved)
        {
            switch ((DDIXLib.DDI_InfoTypes)Info)
            {
                case DDIXLib.DDI_InfoTypes.INFO_DATE_FORMAT:
                    return "YYYY-MM-DD";
                case DDIXLib.DDI_InfoTypes.INFO_TIME_FORMAT:
                    return "HH:MM:SS";
                case DDIXLib.DDI_InfoTypes.INFO_TSTAMP_FORMAT:
                    return "YYYY-MM-DD HH:MM:SS.NNNNNN";
                case DDIXLib.DDI_InfoTypes.INFO_MORE_ROWS:
                    return false;
            }
            return driver.GetInfo(Info, dwReserved);
        }

        public void SetInfo(short Info, object data)
        {
            // the engine's own switches (network use, XML listener) stop here
            if (Info == 31000 || Info == (short)DDIXLib.DDI_InfoTypes.INFO_XML_SUPPORT)
                return;
            driver.SetInfo(Info, data);
        }

        public void Disconnect()
        {
            if (driver != null)
                driver.Disconnect();
            driver = null;
        }
    }
}

namespace D7DCCSXDLib
{
    public interface D7ConnectionCacheServerSXD : D7DCCXLib.ID7ConnectionCacheServer2
    {
    }
}

namespace DDIXCOLLLib
{
    public interface IGenericPropertiesStore
    {
        object this[string name] { get; set; }
    }
}
