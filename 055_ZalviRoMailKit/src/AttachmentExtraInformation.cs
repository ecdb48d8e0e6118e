/*
 * Holds the settings for one attachment that MailKitHelper.SendMail reads: the name the attachment
 * is sent under, and the media type, subtype and charset of its Content-Type header.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{

    /// <summary>
    /// Attachment extra information
    /// </summary>
    [ComVisible(true)]
    [Guid("95612820-CFCC-4F8E-97DE-9436AE749D88")]
    public class AttachmentExtraInformation : IAttachmentExtraInformation
    {
        public string DisplayName
        {
            get;
            set;
        }

        public string MediaType
        {
            get;
            set;
        }

        public string MediaSubtype
        {
            get;
            set;
        }

        public string Charset
        {
            get;
            set;
        }
    }
}
