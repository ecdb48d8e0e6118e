using System;
using System.Security;
using System.Runtime.InteropServices;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Strings;

namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("474F5E60-4BF9-471D-9AEE-CD9725FBFD34")]
    [ComDefaultInterface(typeof(IRepositories))]
    public class Repositories : IRepositories
    {
        const string RepositoriesSection = "ZalviRoRepositories";

        public Repositories()
        {
            RepositoriesIniFile = new Settings().GetProperty("zalviro.data.ddi.aliases.filepath");
        }
        private string RepositoriesIniFile;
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
                        throw new ArgumentException("Unknown value for repository", "repository");
                    }
            }

            return repositoryName;
        }
        public void SetConnectParameters(IRepositoryParameters parameters, string repositoryName)
        {
            string parametersString = parameters.ToString();
            writeConnectParametersString(repositoryName, parametersString);
        }
        public void SetConnectParameters(IRepositoryParameters parameters, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            SetConnectParameters(parameters, repositoryName);
        }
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



        public SecureString GetConnectionSecureStringEx(TargetDataProvider target, string repositoryName, GetConnectionStringExOptions options, object extra)
        {
            string parametersString = readConnectParametersString(repositoryName);
            IRepositoryParameters parameters = RepositoryParameters.FromString(parametersString);
            SecureString connectionString = parameters.GetConnectionStringEx(target, options, extra);
            return connectionString;
        }
        public SecureString GetConnectionSecureStringEx(TargetDataProvider target, RepositorySelector repository, GetConnectionStringExOptions options, object extra)
        {
            string repositoryName = GetRepositoryName(repository);
            return GetConnectionSecureStringEx(target, repositoryName, options, extra);
        }
        public SecureString GetConnectionSecureString(TargetDataProvider target, string repositoryName)
        {
            return GetConnectionSecureStringEx(target, repositoryName, GetConnectionStringExOptions.Zero, null);
        }
        public SecureString GetConnectionSecureString(TargetDataProvider target, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            SecureString connectionString = GetConnectionSecureString(target, repositoryName);
            return connectionString;
        }
        public SecureString GetCnDBAIConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            SecureString connectionString = GetConnectionSecureString(target, repository);
            return connectionString;
        }
        public SecureString GetCnDBAIDemoConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            SecureString connectionString = GetConnectionSecureString(target, repository);
            return connectionString;
        }
        public SecureString GetCnDNSIConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            SecureString connectionString = GetConnectionSecureString(target, repository);
            return connectionString;
        }
        public SecureString GetCnDBAIOperationalConnectionSecureString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            SecureString connectionString = GetConnectionSecureString(target, repository);
            return connectionString;
        }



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
        public string GetConnectionString(TargetDataProvider target, string repositoryName)
        {
            return GetConnectionStringEx(target, repositoryName, GetConnectionStringExOptions.Zero, null);
        }
        public string GetConnectionString(TargetDataProvider target, RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            string connectionString = GetConnectionString(target, repositoryName);
            return connectionString;
        }
        public string GetCnDBAIConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            string connectionString = GetConnectionString(target, repository);
            return connectionString;
        }
        public string GetCnDBAIDemoConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            string connectionString = GetConnectionString(target, repository);
            return connectionString;
        }
        public string GetCnDNSIConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            string connectionString = GetConnectionString(target, repository);
            return connectionString;
        }
        public string GetCnDBAIOperationalConnectionString(TargetDataProvider target)
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            string connectionString = GetConnectionString(target, repository);
            return connectionString;
        }



        public IRepositoryParameters GetConnectParameters(string repositoryName)
        {
            string parametersString = readConnectParametersString(repositoryName);
            IRepositoryParameters parameters = RepositoryParameters.FromString(parametersString);
            return parameters;
        }
        public IRepositoryParameters GetConnectParameters(RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            IRepositoryParameters parameters = GetConnectParameters(repositoryName);
            return parameters;
        }
        public IRepositoryParameters GetCnDBAIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAISecureDB;
            IRepositoryParameters parameters = GetConnectParameters(repository);
            return parameters;
        }
        public IRepositoryParameters GetCnDBAIDemoConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIDemo;
            IRepositoryParameters parameters = GetConnectParameters(repository);
            return parameters;
        }
        public IRepositoryParameters GetCnDNSIConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDNSI;
            IRepositoryParameters parameters = GetConnectParameters(repository);
            return parameters;
        }
        public IRepositoryParameters GetCnDBAIOperationalConnectParameters()
        {
            const RepositorySelector repository = RepositorySelector.CnDBAIOperationalDB;
            IRepositoryParameters parameters = GetConnectParameters(repository);
            return parameters;
        }


        public void ClearConnectParameters(string repositoryName)
        {
            deleteConnectParametersString(repositoryName);
        }
        public void ClearConnectParameters(RepositorySelector repository)
        {
            string repositoryName = GetRepositoryName(repository);
            ClearConnectParameters(repositoryName);
        }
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

        private string buildReposityEntry(string name)
        {
            string entry = "data_" + name;
            return entry;
        }
        private void writeConnectParametersString(string repositoryName, string s)
        {
            Ini ini = new Ini();
            ini.WriteProfileString(RepositoriesSection, buildReposityEntry(repositoryName), s, RepositoriesIniFile);
        }
        private string readConnectParametersString(string repositoryName)
        {
            Ini ini = new Ini();
            return ini.GetProfileString(RepositoriesSection, buildReposityEntry(repositoryName), string.Empty, RepositoriesIniFile);
        }
        private void deleteConnectParametersString(string repositoryName)
        {
            Ini ini = new Ini();
            ini.RemoveEntry(RepositoriesSection, buildReposityEntry(repositoryName), RepositoriesIniFile);
        }




    }
}
