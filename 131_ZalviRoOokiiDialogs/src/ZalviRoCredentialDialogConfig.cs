using ZalviRo.Ookii.Dialogs.Interop;
using ZalviRo.Core.Strings;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using System;

namespace ZalviRo.Ookii.Dialogs
{
    /// <summary>
    /// COM-visible settings bag that implements both config interfaces, so the helper can also read
    /// Title through the IZalviRoCredentialDialogConfig2 cast.
    /// </summary>
    [ComVisible(true)]
    [Guid("079966D7-3FB6-42FA-8EA0-F6F2D874F190")]
    public class ZalviRoCredentialDialogConfig : IZalviRoCredentialDialogConfig2, IZalviRoCredentialDialogConfig
    {
        public string Title { get; set; }
        public string Entry { get; set; }
        public string BaseTarget { get; set; }
        public string ForcedUserName { get; set; }
        public bool AllowLatestSystemDialog { get; set; }
        /// <summary>
        /// Accepts an IWin32Window, an IntPtr handle, or a decimal string handle. Any other type,
        /// or null, shows the prompt without an owner.
        /// </summary>
        public object Owner { get; set; }
        /// <summary>
        /// [Optional, defaulted to "Enter login info"]
        /// </summary>
        public string MainInstruction { get; set; }
        /// <summary>
        /// [Optional, defaulted to true]
        /// </summary>
        public bool ShowSaveCheckBox { get; set; }

        /// <summary>
        /// [Optional, defaulted to true]
        /// </summary>
        public bool ShowUIForSavedCredentials { get; set; }

        /// <summary>
        /// pass 'true' to have ZalviRoCredentialDialog.GetCredential() rethrow the exception otherwise handled, or
        /// replacing the result with a ZalviRoCredentialDialogResult with CanceledByUser set to 'true'.
        /// </summary>
        public bool ThrowIfCanceled { get; set; }

        /// <summary>
        /// These defaults match what the non-config GetPassword overload hard-codes, so both paths
        /// show the same dialog unless the config changes them.
        /// </summary>
        public ZalviRoCredentialDialogConfig()
        {
            MainInstruction = "Enter login info";
            ShowSaveCheckBox = true;
            ShowUIForSavedCredentials = true;
        }
    }
}
