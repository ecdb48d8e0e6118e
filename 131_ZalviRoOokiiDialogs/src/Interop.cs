using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Ookii.Dialogs.Interop
{
    /// <summary>
    /// The credential prompt as COM callers see it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZalviRoCredentialDialog
    {
        string ForcedUserName { get; set; }

        /// <summary>
        /// owner: the window handle, as a decimal string.
        /// </summary>
        IZalviRoCredentialDialogResult GetCredential2(string entry, string owner, string baseTarget, string forcedUserName);

        IZalviRoCredentialDialogResult GetCredential(IZalviRoCredentialDialogConfig config);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZalviRoCredentialDialogConfig
    {
        string Entry { get; set; }
        string BaseTarget { get; set; }
        string ForcedUserName { get; set; }
        bool AllowLatestSystemDialog { get; set; }
        /// <summary>
        /// An IWin32Window, or a window handle (IntPtr, int, long or decimal string).
        /// </summary>
        Object Owner { get; set; }
        string MainInstruction { get; set; }
        bool ShowSaveCheckBox { get; set; }
        bool ShowUIForSavedCredentials { get; set; }
        bool ThrowIfCanceled { get; set; }
    }

    /// <summary>
    /// Adds the window title.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZalviRoCredentialDialogConfig2 : IZalviRoCredentialDialogConfig
    {
        string Title { get; set; }
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZalviRoCredentialDialogResult
    {
        string UserName { get; }
        string Password { get; }
        SecureString SecurePassword { get; }
        bool CanceledByUser { get; }
    }
}
