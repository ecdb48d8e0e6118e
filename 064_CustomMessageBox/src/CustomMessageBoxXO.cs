using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CustomMessageBox
{
    /// <summary>
    /// Implementation of ICustomMessageBox COM class.
    /// Provides a drop-in replacement for VB6 MsgBox function.
    /// </summary>
    [ComVisible(true)]
    [Guid("0038705F-DC60-4F8A-8E8F-FCD5D286ACA0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CustomMessageBoxXO : ICustomMessageBox
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomMessageBoxXO()
        {
        }

        /// <summary>
        /// Displays a custom message box.
        /// </summary>
        /// <param name="hwnd">Parent window handle (0 = desktop)</param>
        /// <param name="text">Message text</param>
        /// <param name="caption">Message box caption/title</param>
        /// <param name="type">Button and icon flags (MB_* constants)</param>
        /// <returns>Dialog result (IDOK, IDCANCEL, IDYES, IDNO, etc.)</returns>
        public int DoMessageBox(long hwnd, string text, string caption, int type)
        {
            // Parse MB_* flags
            uint flags = (uint)type;

            // Extract button configuration
            MessageBoxButtons buttons = MessageBoxConstants.GetMessageBoxButtons(flags);

            // Extract icon
            MessageBoxIcon icon = MessageBoxConstants.GetMessageBoxIcon(flags);

            // Extract default button
            MessageBoxDefaultButton defaultButton = MessageBoxConstants.GetMessageBoxDefaultButton(flags);

            // Extract options (RightAlign, RtlReading, etc.)
            MessageBoxOptions options = MessageBoxConstants.GetMessageBoxOptions(flags);

            // Show message box with proper parent window handling
            DialogResult result;

            // A zero handle skips ownership, and IsWindow filters handles whose window has already
            // been destroyed, so a stale handle from the caller falls through to the unowned
            // dialog.
            if (hwnd != 0 && ZalviRo.Core.Forms.Utilities.IsWindow(hwnd))
            {
                // Safe conversion for x64 systems (covers full 64-bit address space)
                IntPtr hWnd = new IntPtr(hwnd);

                // Bring owner window to front
                if (ZalviRo.Core.Forms.Utilities.IsWindowVisible(hWnd))
                {
                    // Only a visible owner is raised, so a hidden owner window is not pulled
                    // forward just to host the dialog.
                    ZalviRo.Core.Forms.Utilities.AttemptToBringWindowToTop(hWnd);
                }

                // Show with parent window ownership
                // This makes the dialog modal and ensures VB6 focus semantics
                result = RJMessageBox.Show(new ZalviRo.Core.Forms.Win32Window(hWnd), text, caption, buttons, icon, defaultButton, options);
            }
            else
            {
                // Show without parent (desktop or invalid handle)
                result = RJMessageBox.Show(text, caption, buttons, icon, defaultButton, options);
            }

            // Map result to nativewindows API codes
            int nativeResult = MessageBoxConstants.MapDialogResultToNative(result);

            // Restore owner window focus
            if (hwnd != 0 && ZalviRo.Core.Forms.Utilities.IsWindow(hwnd))
            {
                // The handle is checked again because the owner may have been destroyed while the
                // modal dialog was open. Focus goes back only after the dialog has closed and the
                // result has been mapped.
                ZalviRo.Core.Forms.Utilities.SetFocus(hwnd);
            }

            return nativeResult;
        }

        /// <summary>
        /// Script entry point. The handle arrives as a string, and null, empty or whitespace means
        /// the desktop.
        /// </summary>
        public int DoMessageBoxVBS(object hwnd, string text, string caption, int type)
        {
            long nativeHwnd;
            // A value that is not a string gives null from the cast, so it is treated as the
            // desktop too.
            if (hwnd == null || string.IsNullOrWhiteSpace(hwnd as string))
            {
                // Empty or whitespace - treat as desktop window
                nativeHwnd = 0;
            }
            else
            {
                // Parse as long
                nativeHwnd = long.Parse(hwnd as string);
            }

            // Validate window handle.
            if (!ZalviRo.Core.Forms.Utilities.IsWindow(nativeHwnd))
            {
                // A handle that is not a live window is replaced with zero, so DoMessageBox takes
                // its unowned branch.
                nativeHwnd = 0; // Fall back to desktop.
            }

            return DoMessageBox(nativeHwnd, text, caption, type);
        }
    }

    /// <summary>
    /// VB6 MsgBox constants and enums
    /// </summary>
    public static class MessageBoxConstants
    {
        /// <summary>
        /// These values match the Win32 MB_* flags. Buttons, icons and default buttons each sit in
        /// their own nibble, so the masks below never overlap.
        /// </summary>
        public const uint MB_OK = 0x00000000;
        public const uint MB_OKCANCEL = 0x00000001;
        public const uint MB_ABORTRETRYIGNORE = 0x00000002;
        public const uint MB_YESNOCANCEL = 0x00000003;
        public const uint MB_YESNO = 0x00000004;
        public const uint MB_RETRYCANCEL = 0x00000005;
        public const uint MB_CANCELTRYCONTINUE = 0x00000006;
        public const uint MB_HELP = 0x00004000;

        public const uint MB_ICONERROR = 0x00000010;
        /// <summary>
        /// The aliases share values with MB_ICONERROR, MB_ICONWARNING and MB_ICONINFORMATION, so
        /// each switch may name only one of them per value. Duplicate case labels would not
        /// compile.
        /// </summary>
        public const uint MB_ICONHAND = 0x00000010; // MB_ICONERROR
        public const uint MB_ICONSTOP = 0x00000010; // MB_ICONERROR
        public const uint MB_ICONQUESTION = 0x00000020;
        public const uint MB_ICONWARNING = 0x00000030;
        public const uint MB_ICONEXCLAMATION = 0x00000030; // MB_ICONWARNING
        public const uint MB_ICONINFORMATION = 0x00000040;
        public const uint MB_ICONASTERISK = 0x00000040; // MB_ICONINFORMATION

        public const uint MB_DEFBUTTON1 = 0x00000000;
        public const uint MB_DEFBUTTON2 = 0x00000100;
        public const uint MB_DEFBUTTON3 = 0x00000200;
        public const uint MB_DEFBUTTON4 = 0x00000300;

        /// <summary>
        /// None of the modality, foreground, topmost or default-desktop flags are read by the
        /// conversion methods below, so setting them has no effect on the dialog.
        /// </summary>
        public const uint MB_APPLMODAL = 0x00000000;
        public const uint MB_SYSTEMMODAL = 0x00001000;
        public const uint MB_TASKMODAL = 0x00002000;
        public const uint MB_SETFOREGROUND = 0x00010000;
        public const uint MB_DEFAULT_DESKTOP_ONLY = 0x00020000;
        public const uint MB_TOPMOST = 0x00040000;
        public const uint MB_RIGHT = 0x00080000;
        public const uint MB_RTLREADING = 0x00100000;
        public const uint MB_SERVICE_NOTIFICATION = 0x00200000;

        // VB6 MsgBox return values
        public const int IDOK = 1;
        public const int IDCANCEL = 2;
        public const int IDABORT = 3;
        public const int IDRETRY = 4;
        public const int IDIGNORE = 5;
        public const int IDYES = 6;
        public const int IDNO = 7;
        public const int IDTRYAGAIN = 10;
        public const int IDCONTINUE = 11;

        // ============================================================================
        // Type-Safe Conversion Methods
        // ============================================================================

        /// <summary>
        /// Parses MB_BUTTON* flags to System.Windows.Forms.MessageBoxButtons.
        /// </summary>
        public static MessageBoxButtons GetMessageBoxButtons(uint flags)
        {
            // The low nibble holds the button set. For 0x24 (MB_YESNO | MB_ICONQUESTION), 0x24 &
            // 0x0F = 4, which gives YesNo. The values 7 to 15 fall to OK.
            switch (flags & 0x0000000F) // Extract button bits
            {
                case MB_OK:
                    return MessageBoxButtons.OK;
                case MB_OKCANCEL:
                    return MessageBoxButtons.OKCancel;
                case MB_ABORTRETRYIGNORE:
                    return MessageBoxButtons.AbortRetryIgnore;
                case MB_YESNOCANCEL:
                    return MessageBoxButtons.YesNoCancel;
                case MB_YESNO:
                    return MessageBoxButtons.YesNo;
                case MB_RETRYCANCEL:
                    return MessageBoxButtons.RetryCancel;
                case MB_CANCELTRYCONTINUE:
                    // Six is not a named WinForms member, so this value reaches the dialog as a
                    // raw enum value.
                    return MessageBoxButtons_CancelTryContinue;
                default:
                    return MessageBoxButtons.OK;
            }
        }

        /// <summary>
        /// Parses MB_ICON* flags to System.Windows.Forms.MessageBoxIcon.
        /// </summary>
        public static MessageBoxIcon GetMessageBoxIcon(uint flags)
        {
            // The second nibble holds the icon. For 0x24, 0x24 & 0xF0 = 0x20, which gives
            // Question. Nibble values with no case here, such as 0x50, show no icon.
            switch (flags & 0x000000F0) // Extract icon bits
            {
                case MB_ICONERROR:
                    return MessageBoxIcon.Hand; // Maps to Error
                case MB_ICONQUESTION:
                    return MessageBoxIcon.Question;
                case MB_ICONWARNING:
                    return MessageBoxIcon.Exclamation; // Maps to Warning
                case MB_ICONINFORMATION:
                    return MessageBoxIcon.Asterisk; // Maps to Information
                default:
                    return MessageBoxIcon.None;
            }
        }

        /// <summary>
        /// Parses MB_DEFBUTTON* flags to System.Windows.Forms.MessageBoxDefaultButton.
        /// </summary>
        public static MessageBoxDefaultButton GetMessageBoxDefaultButton(uint flags)
        {
            // The third nibble holds the default button. MB_DEFBUTTON1 is zero, so it is reached
            // through default along with any unlisted value such as 0x400.
            switch (flags & 0x00000F00) // Extract default button bits
            {
                case MB_DEFBUTTON2:
                    return MessageBoxDefaultButton.Button2;
                case MB_DEFBUTTON3:
                    return MessageBoxDefaultButton.Button3;
                case MB_DEFBUTTON4:
                    return MessageBoxDefaultButton_Button4;
                default:
                    return MessageBoxDefaultButton.Button1;
            }
        }

        /// <summary>
        /// Parses MB_* option flags to System.Windows.Forms.MessageBoxOptions.
        /// </summary>
        public static MessageBoxOptions GetMessageBoxOptions(uint flags)
        {
            MessageBoxOptions options = (MessageBoxOptions)0;

            // Only MB_RIGHT, MB_RTLREADING and MB_SERVICE_NOTIFICATION are turned into options.
            // Each is tested on its own, so any combination of them is added.
            if ((flags & MB_RIGHT) != 0)
                options |= MessageBoxOptions.RightAlign;

            if ((flags & MB_RTLREADING) != 0)
                options |= MessageBoxOptions.RtlReading;

            if ((flags & MB_SERVICE_NOTIFICATION) != 0)
                options |= MessageBoxOptions.ServiceNotification;

            return options;
        }

        /// <summary>
        /// Maps Windows API integer codes to WinForms DialogResult.
        /// </summary>
        public static DialogResult MapNativeResult(int nativeResult)
        {
            switch (nativeResult)
            {
                case IDOK:
                    return DialogResult.OK;
                case IDCANCEL:
                    return DialogResult.Cancel;
                case IDABORT:
                    return DialogResult.Abort;
                case IDRETRY:
                    return DialogResult.Retry;
                case IDIGNORE:
                    return DialogResult.Ignore;
                case IDYES:
                    return DialogResult.Yes;
                case IDNO:
                    return DialogResult.No;
                // IDTRYAGAIN and IDCONTINUE fold into Retry and Yes. Mapping back through
                // MapDialogResultToNative gives IDRETRY (4) and IDYES (6), not 10 and 11.
                case IDTRYAGAIN:
                    return DialogResult.Retry;
                case IDCONTINUE:
                    return DialogResult.Yes; // Cancel/Try/Continue button
                default:
                    return DialogResult.None;
            }
        }

        /// <summary>
        /// Maps System.Windows.Forms.DialogResult to Windows API integer codes.
        /// </summary>
        public static int MapDialogResultToNative(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK:
                    return IDOK;
                case DialogResult.Cancel:
                    return IDCANCEL;
                case DialogResult.Abort:
                    return IDABORT;
                case DialogResult.Retry:
                    return IDRETRY;
                case DialogResult.Ignore:
                    return IDIGNORE;
                case DialogResult.Yes:
                    return IDYES;
                case DialogResult.No:
                    return IDNO;
                default:
                    // None, and any other result without a case, returns 0, which matches no ID*
                    // constant.
                    return 0; // No result
            }
        }

        // Custom button configurations not in standard WinForms
        public static MessageBoxButtons MessageBoxButtons_CancelTryContinue = (MessageBoxButtons)6;
        /// <summary>
        /// This holds the raw MB_DEFBUTTON4 bit value cast to the enum, not a value from the
        /// WinForms numbering.
        /// </summary>
        public static MessageBoxDefaultButton MessageBoxDefaultButton_Button4 = (MessageBoxDefaultButton)0x00000300;
    }
}
