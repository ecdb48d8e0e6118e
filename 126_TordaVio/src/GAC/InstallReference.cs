using System;
using System.Runtime.InteropServices;

namespace TordaVio.GAC
{
    /// <summary>
    /// FUSION_INSTALL_REFERENCE: who holds a reference on an assembly installed in the GAC. Passed
    /// to IAssemblyCache by reference, so it is a class.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class InstallReference
    {
        private int cbSize;
        private int flags;
        private Guid guidScheme;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string identifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        private string description;

        public InstallReference(Guid guidScheme, string identifier, string description)
        {
            this.cbSize = Marshal.SizeOf(typeof(InstallReference));
            this.guidScheme = guidScheme;
            this.identifier = identifier;
            this.description = description;
        }
    }
}
