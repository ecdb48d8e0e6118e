/*
 * Dual COM interface exposing two operations: sending a message built from a config object, and
 * looking up a file extension for a MIME type.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{
    /// <summary>
    /// MailKit helper
    /// </summary>
    [ComVisible(true)]
    [Guid("2C094789-75C0-4678-BA0B-F670F5A6E66F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMailKitHelper
    {
        void SendMail(IMailKitHelperConfig config);
        string GetExtension(string mimeType);
    }
}
