// Stand-in for the rest of the engine's export-service type libraries (D7VEMLib, D7VEMSERVICELib):
// the types that 124 and 081 call and that no part embeds, written from their callers. 124's
// D7VEMLib/VEMVEMLib.cs holds IVEMOffice, IVEMOfficeProvider, IVEMExportManager, IVEMExportItem and
// IVEMGetDatabaseConnectionImpersonationInfos. No part gives the GUIDs of the types below, so they
// are declared without [ComImport]; values of the enums are the stand-in's own.
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    /// <summary>Coclass interface of the export manager (what IVEMOffice.Enter hands out).</summary>
    public interface VEMExportManager : IVEMExportManager
    {
    }

    /// <summary>Coclass interface of an export item (what IVEMExportManager.Enter hands out).</summary>
    public interface VEMExportItem : IVEMExportItem
    {
    }

    /// <summary>Database login the export runs with (ProgID D7VEM.VEMGetDatabaseConnectionInfos.1).</summary>
    public interface VEMGetDatabaseConnectionInfos
    {
        string UserID { get; set; }

        string Password { get; set; }

        string ExternallyAuthenticatedString { get; set; }
    }

    public interface IVEMOffice2 : IVEMOffice
    {
        object BrowseSubscribers2();

        bool IsValidSubscriberId(string ID);

        IVEMSubscriberController GetSubscriberController();
    }

    public interface IVEMExportManager2 : IVEMExportManager
    {
        object BrowseExportItems2();
    }

    public interface IVEMOfficeInternal
    {
        void SetInternalFlags(int flags, object extra);
    }

    public interface IVEMSubscriberController
    {
        object CancelExport(string subscriberID, int exportID, object extra);
    }

    [Flags]
    public enum D7VEM_ExportFLagsEnum
    {
        /// <summary>The export's files may go once its page paths were read.</summary>
        D7VEM_CleanupTempPath = 0x1,
    }

    public static class d7vemEnums
    {
        [Flags]
        public enum EnumInternalFlags
        {
            /// <summary>Set by the subscribers pool on each office it creates.</summary>
            IF_SetBypassInConstruction = 0x1,
        }
    }
}

namespace D7VEMSERVICELib
{
    /// <summary>
    /// The export service's office provider; <c>new VEMOfficeServiceProvider()</c> creates the coclass
    /// of CLSID C0A0CD88-6ED6-402C-B895-9284FA324BB4 (here the stand-in class).
    /// </summary>
    [ComImport, Guid("F64E6A97-A4BD-4117-8FEA-97E6F2C07305"), CoClass(typeof(VEMOfficeServiceProviderClass))]
    public interface VEMOfficeServiceProvider : D7VEMLib.IVEMOfficeProvider
    {
    }
}
