using System;
using System.IO;
using System.Text;

namespace DVBLL
{
    public static partial class DVMiscTools
    {
        /// <summary>
        /// The target of a Windows shortcut (.lnk): the local base path of its link information
        /// (shell link format: header, optional item-id list, then the link info).
        /// </summary>
        public static string GetLinkTargetPath(string lnkPath)
        {
            byte[] data = File.ReadAllBytes(lnkPath);
            int flags = BitConverter.ToInt32(data, 0x14);
            int pos = 0x4C;
            if ((flags & 0x1) != 0)  // HasLinkTargetIDList
                pos += 2 + BitConverter.ToUInt16(data, pos);
            if ((flags & 0x2) == 0)  // no HasLinkInfo
                throw new InvalidDataException("the shortcut has no target path: " + lnkPath);
            int basePath = pos + BitConverter.ToInt32(data, pos + 16);
            int end = Array.IndexOf(data, (byte)0, basePath);
            return Encoding.Default.GetString(data, basePath, end - basePath);
        }
    }
}
