using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// Describes the IDVHash interface which has methods for wrapping MD5
    /// hashing functions.
    /// </summary>
    [ComVisible(true)]
    public interface IDVHash
    {
        /// <summary>
        /// The result is 32 lowercase hexadecimal characters.
        /// </summary>
        [ComVisible(true)]
        string GetMD5Hash(string input);
    }
}
