/*
 * Works out the folders used by the RENRINO and QUAVEVIO products. Program-data folders are fixed
 * once from CommonApplicationData and returned without being created. Temp and documents getters
 * build their path on every call and create the directory when it is missing. Install folders come
 * from the local machine registry, through static helpers whose flag chooses between rethrowing a
 * failure and returning null; the instance methods always rethrow.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace ZalviRo.Configuration.Common
{
    [ComVisible(true)]
    [Guid("1A052B05-379E-4D4C-AA9E-FFE75A421160")]
    [ComDefaultInterface(typeof(ISettingsFolders))]
    public class SettingsFolders : ISettingsFolders
    {
        #region Private fields
        /// <summary>
        /// Subkeys of HKEY_LOCAL_MACHINE that hold each product's "Installation Path" value; they
        /// are relative because they are opened from Registry.LocalMachine.
        /// </summary>
        private const string RENRINORegistryPath = "SOFTWARE\\DataSet\\General";
        private const string QUAVEVIORegistryPath = "SOFTWARE\\NetReport";
        /// <summary>
        /// Folder name placed under the program-data, temp and shared documents roots, so each root
        /// gets one company-level folder with a folder per product inside.
        /// </summary>
        private const string CompanyName = "Northbridge Analytics";
        private const string RENRINOProductName = "RENRINO";
        private const string QUAVEVIOProductName = "QUAVEVIO";
        /// <summary>
        /// For example, a CommonApplicationData of C:\ProgramData gives
        /// C:\ProgramData\&lt;CompanyName&gt;\RENRINO for the RENRINO data folder and ...\QUAVEVIO for the QUAVEVIO
        /// one.
        /// </summary>
        private static readonly string CommonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// Computed once, when the type is first used, and never refreshed. Path.Combine only joins
        /// strings, so none of these folders is created or checked here.
        /// </summary>
        private static readonly string CommonZalviRoAppData = Path.Combine(CommonAppData, CompanyName);
        private static readonly string CommonRENRINOAppData = Path.Combine(CommonZalviRoAppData, RENRINOProductName);
        private static readonly string CommonQUAVEVIOAppData = Path.Combine(CommonZalviRoAppData, QUAVEVIOProductName);
        #endregion Private fields

        #region ISettingsFolders implementation
        public string GetRENRINOInstallFolder()
        {
            // Passes true, so a missing key or an unreadable value throws to the caller instead of
            // giving null.
            return StaticGetRENRINOInstallFolder(true);
        }

        public string GetQUAVEVIOInstallFolder()
        {
            return StaticGetQUAVEVIOInstallFolder(true);
        }

        public string GetZalviRoProgramDataFolder()
        {
            return CommonZalviRoAppData;
        }

        public string GetRENRINOProgramDataFolder()
        {
            return CommonRENRINOAppData;
        }
        public string GetQUAVEVIOProgramDataFolder()
        {
            return CommonQUAVEVIOAppData;
        }

        public string GetRENRINOTempFolder()
        {
            // Per user: Path.GetTempPath follows the current user's TEMP setting, so two users get
            // different folders, for example ...\Temp\<CompanyName>\RENRINO.
            string sFolderTemp = Path.Combine(Path.Combine(Path.GetTempPath(), CompanyName), RENRINOProductName);
            // CreateDirectory also makes any missing parent folders, so the company-level folder
            // appears on the first call.
            if (!Directory.Exists(sFolderTemp))
            {
                Directory.CreateDirectory(sFolderTemp);
            }
            return sFolderTemp;
        }

        public string GetRENRINOAllUsersTempFolder()
        {
            // Machine-wide, unlike GetRENRINOTempFolder: every user gets the same temp subfolder
            // of the RENRINO program-data folder, created here if missing.
            string sFolderTemp = Path.Combine(CommonRENRINOAppData, "temp");
            if (!Directory.Exists(sFolderTemp))
            {
                Directory.CreateDirectory(sFolderTemp);
            }
            return sFolderTemp;
        }
        public string GetQUAVEVIOAllUsersTempFolder()
        {
            string sFolderTemp = Path.Combine(CommonQUAVEVIOAppData, "temp");
            if (!Directory.Exists(sFolderTemp))
            {
                Directory.CreateDirectory(sFolderTemp);
            }
            return sFolderTemp;
        }

        public string GetQUAVEVIOTempFolder() 
        { 
            string sFolderTemp = Path.Combine(Path.Combine(Path.GetTempPath(), CompanyName), QUAVEVIOProductName); 
            if (!Directory.Exists(sFolderTemp)) 
            { 
                Directory.CreateDirectory(sFolderTemp); 
            } 
            return sFolderTemp; 
        } 
 
        /// <summary>
        /// Under the shared Public Documents folder, so every user sees the same RENRINO documents.
        /// </summary>
        public string GetRENRINOAllUsersDocuments() 
        { 
            string sFolderDocuments = Path.Combine(Path.Combine(Environment.GetFolderPath( 
                Environment.SpecialFolder.CommonDocuments), CompanyName), RENRINOProductName); 
            if (!Directory.Exists(sFolderDocuments)) 
            { 
                Directory.CreateDirectory(sFolderDocuments); 
            } 
            return sFolderDocuments; 
        } 

        /// <summary>
        /// Same layout as the RENRINO documents folder, ending in the QUAVEVIO product name.
        /// </summary>
        public string GetQUAVEVIOAllUsersDocuments() 
        { 
            string sFolderDocuments = Path.Combine(Path.Combine(Environment.GetFolderPath( 
                Environment.SpecialFolder.CommonDocuments), CompanyName), QUAVEVIOProductName); 
            if (!Directory.Exists(sFolderDocuments)) 
            { 
                Directory.CreateDirectory(sFolderDocuments); 
            } 
            return sFolderDocuments; 
        } 

        #endregion ISettingsFolders implementation

        #region Static methods
        /// <summary>
        /// Static twin of GetRENRINOProgramDataFolder for callers without an instance; both return
        /// the same cached string.
        /// </summary>
        public static string StaticGetRENRINOProgramDataFolder()
        {
            return CommonRENRINOAppData;
        }

        /// <summary>
        /// bThrow chooses how a failure ends: true rethrows the original exception, false returns
        /// null. A key that exists without the value returns the "" default, so null means the
        /// lookup failed and "" means the value is absent.
        /// </summary>
        public static string StaticGetRENRINOInstallFolder(bool bThrow)
        {
            try
            {
                // OpenSubKey returns null when the key does not exist, so the GetValue call below
                // throws and the catch applies bThrow.
                RegistryKey _settingsGeneral = Registry.LocalMachine.OpenSubKey(RENRINORegistryPath);
                // The string cast throws when the value is stored with a non-string type, which
                // also ends in the catch.
                string sInstallFolder = (string)_settingsGeneral.GetValue("Installation Path", "");
                _settingsGeneral.Dispose();
                return sInstallFolder;
            }
            catch
            {
                if (bThrow)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Same contract as the RENRINO variant, reading the QUAVEVIO registry key.
        /// </summary>
        private static string StaticGetQUAVEVIOInstallFolder(bool bThrow)
        {
            try
            {
                RegistryKey _settingsGeneral = Registry.LocalMachine.OpenSubKey(QUAVEVIORegistryPath);
                string sInstallFolder = (string)_settingsGeneral.GetValue("Installation Path", "");
                _settingsGeneral.Dispose();
                return sInstallFolder;
            }
            catch
            {
                if (bThrow)
                {
                    throw;
                }
                return null;
            }
        }
        #endregion
    }
}
