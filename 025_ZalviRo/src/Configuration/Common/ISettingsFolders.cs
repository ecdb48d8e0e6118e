using System;

namespace ZalviRo.Configuration.Common
{

    /// <summary>
    /// Obtains the locations of the directories where the program files are stored
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("269F4BAA-1411-4B63-8BD2-0C205FA3D9F6")]
    public interface ISettingsFolders
    {
        /// <summary>
        /// Each method returns the root folder of one kind for one product area. The settings
        /// classes build their paths from these roots.
        /// </summary>
        string GetRENRINOInstallFolder();
        string GetQUAVEVIOInstallFolder();
        string GetZalviRoProgramDataFolder();
        string GetRENRINOProgramDataFolder();
        string GetQUAVEVIOProgramDataFolder();
        string GetRENRINOTempFolder();
        /// <summary>
        /// The web portal settings use this folder as the root for their temp folder.
        /// </summary>
        string GetRENRINOAllUsersTempFolder();
        string GetQUAVEVIOTempFolder();
        string GetQUAVEVIOAllUsersTempFolder();
        string GetRENRINOAllUsersDocuments();
        string GetQUAVEVIOAllUsersDocuments();
    } // interface ISettingsFolders
} // namespace ZalviRo.Configuration.Common
