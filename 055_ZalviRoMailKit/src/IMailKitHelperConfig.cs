/*
 * Dual COM interface describing everything SendMail needs: server and TLS settings, password or
 * OAuth2 credentials, and the sender, recipients, bodies and attachments. Recipient and attachment
 * lists travel as SAFEARRAYs of VARIANT so COM clients can pass plain arrays. Settings for a
 * single attachment are handled through a separate set and get pair keyed by file path.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{
    /// <summary>
    /// MailKit helper configuration
    /// </summary>
    [ComVisible(true)]
    [Guid("81B448E5-2241-4CEF-875A-F8B23772D649")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMailKitHelperConfig
    {
        // Server configuration
        string Host { get; set; }
        int Port { get; set; }
        /// <summary>
        /// When true, SendMail upgrades the connection with STARTTLS after connecting; otherwise it
        /// requests no encryption.
        /// </summary>
        bool EnableTLS { get; set; }

        // Crediantial
        string EMail { get; set; }
        string Password { get; set; }

        // OAuth2
        string AccessToken { get; set; }

        // Mime Message Configuration
        string From { get; set; }

        /// <summary>
        /// SendMail casts each element to a string address; the marshalling attributes make COM
        /// pass it as a SAFEARRAY of VARIANT.
        /// </summary>
        object[] To
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            get;
            [param: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            set;
        }

        object[] Cc
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            get;
            [param: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            set;
        }

        object[] Bcc
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            get;
            [param: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            set;
        }

        string Subject { get; set; }
        string Body { get; set; }
        string HtmlBody { get; set; }

        /// <summary>
        /// Elements are file paths, and each path is also the key that SendMail passes to
        /// GetAttachmentExtraInformation.
        /// </summary>
        object[] Attachments
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            get;
            [param: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            set;
        }

        void SetAttachmentExtraInformation(string filePath, IAttachmentExtraInformation attachmentExtraInformation);
        /// <summary>
        /// A null result makes SendMail attach the file by its path alone.
        /// </summary>
        IAttachmentExtraInformation GetAttachmentExtraInformation(string filePath);
    }
}
