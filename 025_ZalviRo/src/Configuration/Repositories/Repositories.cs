/*
 * Stores and retrieves database connection parameters per named repository in an INI file, whose
 * path comes from the zalviro.data.ddi.aliases.filepath setting; the class is exposed to COM
 * through IRepositories. Each entry sits in one shared section under a key built from the
 * repository name, and holds the text returned by the parameters' ToString. Selector-based
 * overloads and per-repository convenience methods first map the enum to a name through
 * GetRepositoryName, then call the name-based method, so the same key is reached whichever
 * overload is used. Reads parse the stored text with RepositoryParameters.FromString and either
 * return the parameters or have them build a connection string for a target data provider.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Strings;

namespace ZalviRo.Configuration.Repositories
{
    /// <summary>
    /// The fixed Guid keeps this COM class identity the same across builds, so COM clients
    /// registered against it keep resolving this class.
    /// </summary>
    [ComVisible(true)]
    [Guid("474F5E60-4BF9-471D-9AEE-CD9725FBFD34")]
    [ComDefaultInterface(typeof(IRepositories))]
    public class Repositories : IRepositories
    {
        /// <summary>
        /// All repository entries share this section; each repository is one key inside it.
        /// </summary>
        const string RepositoriesSection = "ZalviRoRepositories";

        public Repositories()
        {
            // The INI path is read once here, so a later change to the setting is not seen by an
            // existing instance.
            RepositoriesIniFile = new Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
        }
        private string RepositoriesIniFile;
        /// <summary>
        /// Maps each selector to the name that forms its INI key. For example, CnDBAIOperationalDB
        /// gives CnDBAIOperational and hence the key data_CnDBAIOperational. No two selectors share
        /// a name, so each has its own entry.
        /// </summary>
        public string GetRepositoryName(RepositorySelector repository)
        {
            string repositoryName;

            switch (repository)
            {
                case RepositorySelector.CnDBAISecureDB:
                    {
                        repositoryName = "CnDBAI";
                        break;
                    }

                case RepositorySelector.CnDBAIDemo:
                    {
                        repositoryName = "CnDBAIDemo";
                        break;
                    }

                case RepositorySelector.CnDNSI:
                    {
                        repositoryName = "CnDNSI";
                        break;
                    }
                case RepositorySelector.CnDBAIOperationalDB:
                    {
                        repositoryName = "CnDBAIOperational";
                        break;
                    }
                case RepositorySelector.CnDOData:
                    {
                        repositoryName = "CnDOData";
                        break;
                    }
                case RepositorySelector.MasterDatabase:
                    {
                        repositoryName = "MasterDatabase";
                        break;
                    }
                default:
                    {
                        // Any selector without a case above, including an integer cast to the
                        // enum, throws here instead of touching some other entry.
                        throw new ArgumentException("Unknown value for repository", "repository");
                    }
            }

            return repositoryName;
        }
        /// <summary>
        /// The name-based write stores parameters.ToString verbatim as the entry value, replacing
        /// any earlier value for that repository. For RepositoryParameters that text is XML with
        /// the line breaks removed, which keeps it on one INI line.
        /// </summary>
        public void SetConnectParameters(IRepositoryParameters parameters, string repositoryName)
        {
            string parametersString = parameters.ToString();
            writeConnectParametersString(repositoryName, parametersString);
        }
        /// <summary>
        /// The selector overload only translates the enum to a name, so an unknown selector throws
        /// before the file is opened.
        /// </summary>
        public void SetConnectParameters(IRepositoryParameters parameters, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
        /// <summary>
        /// Each Set...ConnectParameters convenience method fixes one selector and writes the entry
        /// that GetRepositoryName derives for it.
        /// </summary>
        public void SetCnDBAIConnectParameters(IRepositoryParameters parameters)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
        public void SetCnDBAIDemoConnectParameters(IRepositoryParameters parameters)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
        public void SetCnDNSIConnectParameters(IRepositoryParameters parameters)
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
        public void SetCnDBAIOperationalConnectParameters(IRepositoryParameters parameters)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
        public void SetCnDODataConnectParameters(IRepositoryParameters parameters)
        {
            const RepositorySelector repository = RepositorySelector.CnDOData;
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }



        /// <summary>
        /// Reads the stored entry, rebuilds the parameters and returns their connection string as a
        /// SecureString, with no plain copy produced in this method. A repository with no entry
        /// reads as empty text, which FromString rejects with a RepositoryException of kind
        /// NoConfigData.
        /// </summary>
        public SecureString GetConnectionSecureStringEx(TargetDataProvider target, string repositoryName, GetConnectionStringExOptions options, object extra)
        {
            string parametersString = readConnectParametersString(repositoryName);
            IRepositoryParameters parameters = RepositoryParameters.FromString(parametersString);
            return parameters.GetConnectionStringEx(target, options, extra);
        }
        public SecureString GetConnectionSecureStringEx(TargetDataProvider target, RepositorySelector repository, GetConnectionStringExOptions options, object extra)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectionSecureStringEx(target, repositoryName, options, extra);
        }
        /// <summary>
        /// Shortcut with GetConnectionStringExOptions.Zero and no extra data; the
        /// Get...ConnectionSecureString convenience methods below end up here.
        /// </summary>
        public SecureString GetConnectionSecureString(TargetDataProvider target, string repositoryName)
        {
            return GetConnectionSecureStringEx(target, repositoryName, GetConnectionStringExOptions.Zero, null);
        }
        public SecureString GetConnectionSecureString(TargetDataProvider target, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectionSecureString(target, repositoryName);
        }
        public SecureString GetCnDBAIConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            return GetConnectionSecureString(target, repository);
        }
        public SecureString GetCnDBAIDemoConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            return GetConnectionSecureString(target, repository);
        }
        public SecureString GetCnDNSIConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            return GetConnectionSecureString(target, repository);
        }
        public SecureString GetCnDBAIOperationalConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            return GetConnectionSecureString(target, repository);
        }



        /// <summary>
        /// Same read, parse and build as GetConnectionSecureStringEx, but the secure result is then
        /// turned into an ordinary managed string, which cannot be wiped after use.
        /// </summary>
        public string GetConnectionStringEx(TargetDataProvider target, string repositoryName, GetConnectionStringExOptions options, object extra)
        {
            string parametersString = readConnectParametersString(repositoryName);
            IRepositoryParameters parameters = RepositoryParameters.FromString(parametersString);
            SecureString connectionString = parameters.GetConnectionStringEx(target, options, extra);
            return connectionString.ToNonSecureString();
        }
        public string GetConnectionStringEx(TargetDataProvider target, RepositorySelector repository, GetConnectionStringExOptions options, object extra)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectionStringEx(target, repositoryName, options, extra);
        }
        /// <summary>
        /// Uses GetConnectionStringExOptions.Zero and a null extra; the per-repository
        /// Get...ConnectionString methods route through here.
        /// </summary>
        public string GetConnectionString(TargetDataProvider target, string repositoryName)
        {
            return GetConnectionStringEx(target, repositoryName, GetConnectionStringExOptions.Zero, null);
        }
        public string GetConnectionString(TargetDataProvider target, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectionString(target, repositoryName);
        }
        public string GetCnDBAIConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            return GetConnectionString(target, repository);
        }
        public string GetCnDBAIDemoConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            return GetConnectionString(target, repository);
        }
        public string GetCnDNSIConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            return GetConnectionString(target, repository);
        }
        public string GetCnDBAIOperationalConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            return GetConnectionString(target, repository);
        }



        /// <summary>
        /// Returns the parsed parameters without building a connection string. Deserialization runs
        /// the SerializedPassword setter, so any stored password is decoded at this point, and a
        /// missing or invalid entry surfaces here as a RepositoryException.
        /// </summary>
        public IRepositoryParameters GetConnectParameters(string repositoryName)
        {
            string parametersString = readConnectParametersString(repositoryName);
            return RepositoryParameters.FromString(parametersString);
        }
        public IRepositoryParameters GetConnectParameters(RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectParameters(repositoryName);
        }
        public IRepositoryParameters GetCnDBAIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            return GetConnectParameters(repository);
        }
        public IRepositoryParameters GetCnDBAIDemoConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            return GetConnectParameters(repository);
        }
        public IRepositoryParameters GetCnDNSIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            return GetConnectParameters(repository);
        }
        public IRepositoryParameters GetCnDBAIOperationalConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            return GetConnectParameters(repository);
        }


        /// <summary>
        /// Removes only this repository's key; the other entries in the shared section stay.
        /// </summary>
        public void ClearConnectParameters(string repositoryName)
        {
            deleteConnectParametersString(repositoryName);
        }
        public void ClearConnectParameters(RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }
        /// <summary>
        /// Each Clear... convenience method fixes one selector and deletes only that entry.
        /// </summary>
        public void ClearCnDBAIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }
        public void ClearCnDBAIDemoConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }
        public void ClearCnDNSIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }

        public void ClearCnDBAIOperationalConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }

        /// <summary>
        /// Prefixes the repository name to form the INI key, so "CnDNSI" becomes "data_CnDNSI".
        /// Reads, writes and deletes all go through here, so they address the same key.
        /// </summary>
        private string buildReposityEntry(string name)
        {
            return "data_" + name;
        }
        private void writeConnectParametersString(string repositoryName, string s)
        {
            // A new Ini helper is created for each call, so nothing is carried between calls
            // except the file itself.
            Ini ini = new Ini();
            ini.WriteProfileString(RepositoriesSection, buildReposityEntry(repositoryName), s, RepositoriesIniFile);
        }
        private string readConnectParametersString(string repositoryName)
        {
            Ini ini = new Ini();
            // string.Empty is the default for a missing key, and FromString then reports it as
            // missing configuration.
            return ini.GetProfileString(RepositoriesSection, buildReposityEntry(repositoryName), string.Empty, RepositoriesIniFile);
        }
        private void deleteConnectParametersString(string repositoryName)
        {
            Ini ini = new Ini();
            ini.RemoveEntry(RepositoriesSection, buildReposityEntry(repositoryName), RepositoriesIniFile);
        }




    }
}
