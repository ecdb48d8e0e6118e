/*
 * Dual COM interface through which callers give the display name, media type, subtype and charset
 * for one attachment; SendMail replaces or ignores any blank member.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{
    /// <summary>
    /// Attachment Extra information
    /// </summary>
    [ComVisible(true)]
    [Guid("3EF69A57-926B-413D-92E1-282F52A8A451")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachmentExtraInformation
    {
        string DisplayName { get; set; }

        string MediaType { get; set; }

        string MediaSubtype { get; set; }

        string Charset { get; set; }
    }
}
