using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TordaVio.GAC
{
    #region External IAssemblyCache interface elements
    /// <summary>
    /// cbAssemblyInfo must hold the struct size before QueryAssemblyInfo. cchBuf is the capacity of
    /// currentAssemblyPath in characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct AssemblyInfo
    {
        public int cbAssemblyInfo;
        public int assemblyFlags;
        public long assemblySizeInKB;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string currentAssemblyPath;

        public int cchBuf;
    }

    [Flags]
    internal enum AssemblyCacheFlags : int
    {
        GAC = 2
    }

    internal enum CreateAssemblyNameObjectFlags : int
    {
        CANOF_DEFAULT = 0,
        CANOF_PARSE_DISPLAY_NAME = 1
    }

    [Flags]
    internal enum AssemblyNameDisplayFlags : int
    {
        VERSION = 0x01,
        CULTURE = 0x02,
        PUBLIC_KEY_TOKEN = 0x04,
        PROCESSORARCHITECTURE = 0x20,
        RETARGETABLE = 0x80,
        /// <summary>
        /// ALL is 0x01|0x02|0x04|0x20|0x80 = 0xA7.
        /// </summary>
        ALL =
            VERSION | CULTURE | PUBLIC_KEY_TOKEN |
            PROCESSORARCHITECTURE | RETARGETABLE
    }

    public enum AssemblyCommitFlags : int
    {
        Default = 0x1,
        Force = 0x2
    }

    /// <summary>
    /// Values 0 to 6 are implicit and must line up with the native codes, so don't reorder or
    /// insert members.
    /// </summary>
    public enum AssemblyCacheUninstallDisposition : int
    {
        Unknown = 0,
        Uninstalled,
        StillInUse,
        AlreadyUninstalled,
        DeletePending,
        HasInstallReference,
        ReferenceNotFound
    }

    /// <summary>
    /// Member order must match the native vtable. The Reserved members only hold slots and must
    /// stay. PreserveSig returns the HRESULT instead of throwing, so callers must check it.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    internal interface IAssemblyCache
    {
        [PreserveSig]
        int UninstallAssembly(
            int flags,
            [MarshalAs(UnmanagedType.LPWStr)]
            String assemblyName,
            InstallReference refData,
            out AssemblyCacheUninstallDisposition disposition);

        [PreserveSig]
        int QueryAssemblyInfo(
            int flags,
            [MarshalAs(UnmanagedType.LPWStr)]
            String assemblyName,
            ref AssemblyInfo assemblyInfo);

        [PreserveSig]
        int Reserved(
            int flags,
            IntPtr pvReserved,
            out Object ppAsmItem,
            [MarshalAs(UnmanagedType.LPWStr)]
            String assemblyName);

        [PreserveSig]
        int Reserved(
            out Object ppAsmScavenger);

        [PreserveSig]
        int InstallAssembly(
            int flags,
            [MarshalAs(UnmanagedType.LPWStr)]
            String assemblyFilePath,
            InstallReference refData);
    }
    #endregion

    #region External ASSEMBLY_NAME interface elements
    /// <summary>
    /// Same rule as above: vtable order, and HRESULTs returned rather than thrown.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    internal interface IAssemblyName
    {
        [PreserveSig]
        int SetProperty(
            int PropertyId,
            IntPtr pvProperty,
            int cbProperty);

        [PreserveSig]
        int GetProperty(
            int PropertyId,
            IntPtr pvProperty,
            ref int pcbProperty);

        /// <summary>
        /// This is the COM interface method, not Object.Finalize.
        /// </summary>
        [PreserveSig]
        int Finalize();

        /// <summary>
        /// pccDisplayName passes the StringBuilder's capacity in characters, and the native side
        /// writes the length back into it.
        /// </summary>
        [PreserveSig]
        int GetDisplayName(
            StringBuilder pDisplayName,
            ref int pccDisplayName,
            int displayFlags);

        [PreserveSig]
        int Reserved(
            ref Guid guid,
            Object obj1,
            Object obj2,
            String string1,
            Int64 llFlags,
            IntPtr pvReserved,
            int cbReserved,
            out IntPtr ppv);

        [PreserveSig]
        int GetName(
            ref int pccBuffer,
            StringBuilder pwzName);

        [PreserveSig]
        int GetVersion(
            out int versionHi,
            out int versionLow);

        [PreserveSig]
        int IsEqual(
            IAssemblyName pAsmName,
            int cmpFlags);

        [PreserveSig]
        int Clone(
            out IAssemblyName pAsmName);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("582dac66-e678-449f-aba6-6faaec8a9394")]
    internal interface IInstallReferenceItem
    {
        [PreserveSig]
        int GetReference(
            out IntPtr pRefData,
            int flags,
            IntPtr pvReserced);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
    internal interface IAssemblyEnum
    {
        [PreserveSig]
        int GetNextAssembly(
            IntPtr pvReserved,
            out IAssemblyName ppName,
            int flags);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(
            out IAssemblyEnum ppEnum);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("56b1a988-7c0c-4aa2-8639-c3eb5a90226f")]
    internal interface IInstallReferenceEnum
    {
        [PreserveSig]
        int GetNextInstallReferenceItem(
            out IInstallReferenceItem ppRefItem,
            int flags,
            IntPtr pvReserced);
    }
    #endregion
}
