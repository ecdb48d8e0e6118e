/*
 * Implements the configuration that MailKitHelper.SendMail reads. Besides its auto-properties, it
 * keeps a private dictionary that maps attachment file paths to extra information. Callers fill
 * the properties and register extra information for any path listed in Attachments. They then pass
 * the object to SendMail, which queries the dictionary once for each attachment path.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{
    /// <summary>
    /// MailKit helper configuration
    /// </summary>
    [ComVisible(true)]
    [Guid("53185062-50F2-4280-9B9B-6D4B88C158DE")]
    public class MailKitHelperConfig : IMailKitHelperConfig
    {
        // Server configuration
        public string Host { get; set; }
        public int Port { get; set; }
        public bool EnableTLS { get; set; }

        // Crediantial
        public string EMail { get; set; }
        public string Password { get; set; }

        // OAuth2
        public string AccessToken { get; set; }

        // Mime Message Configuration
        public string From { get; set; }
        /// <summary>
        /// SendMail reads each element as a string; the setter accepts any array, including null.
        /// </summary>
        public object[] To { get; set; }
        public object[] Cc { get; set; }
        public object[] Bcc { get; set; }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string HtmlBody { get; set; }

        /// <summary>
        /// Each path here should match the key used with SetAttachmentExtraInformation exactly for
        /// its extra information to apply.
        /// </summary>
        public object[] Attachments { get; set; }

        /// <summary>
        /// Attachment information
        /// </summary>
        private Dictionary<string, IAttachmentExtraInformation> _attachmentExtraInformation = new Dictionary<string, IAttachmentExtraInformation>();

        /// <summary>
        /// Set Attachment extra info
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="attachmentExtraInformation"></param>
        public void SetAttachmentExtraInformation(string filePath, IAttachmentExtraInformation attachmentExtraInformation)
        {
            // Indexer assignment adds or replaces, so setting the same path twice keeps the last
            // value. Keys compare as exact, case-sensitive strings, so "a.txt" and "A.TXT" are
            // separate entries, and a null path throws.
            _attachmentExtraInformation[filePath] = attachmentExtraInformation;
        }

        /// <summary>
        /// Get Attachment extra info
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public IAttachmentExtraInformation GetAttachmentExtraInformation(string filePath)
        {
            // Returns null for an unregistered path, which SendMail treats as an attachment with
            // default handling.
            if (!_attachmentExtraInformation.TryGetValue(filePath, out IAttachmentExtraInformation attachmentExtraInformation))
            {
                attachmentExtraInformation = null;
            }
            return attachmentExtraInformation;
        }

    }
}
