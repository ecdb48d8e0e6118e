/*
 * Sets NTFS compression on directories through Win32: the directory is opened with CreateFile for
 * read and write with no sharing, and DeviceIoControl sends the chosen compression format to the
 * file system. CreateCompressedDirectory creates the directory when missing and then applies
 * compression with every compression error ignored. SetDirectoryCompressed separates failures to
 * open the handle from failures of the control call, so each kind can be ignored or rethrown by
 * its own flag.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;

namespace ZalviRo.Core.IO
{
	public class Utilities
	{
		// --------------------------------------------------
        public const short COMPRESSION_FORMAT_DEFAULT       = 0x0001;
        /// <summary>
        /// Compression formats passed as the control call's input: NONE clears compression, DEFAULT
        /// lets the file system pick its format.
        /// </summary>
        public const short COMPRESSION_FORMAT_NONE          = 0x0000;

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363858
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="desiredAccess"></param>
        /// <param name="shareMode"></param>
        /// <param name="securityAttributes"></param>
        /// <param name="creationDisposition"></param>
        /// <param name="flags"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private extern static SafeFileHandle CreateFile(
            string fileName,
            uint desiredAccess,
            uint shareMode,
            IntPtr securityAttributes,
            uint creationDisposition,
            uint flags,
            IntPtr template);

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363216
        /// </summary>
        /// <param name="device"></param>
        /// <param name="fileSystemControl"></param>
        /// <param name="inBuffer"></param>
        /// <param name="inBufferSize"></param>
        /// <param name="outBuffer"></param>
        /// <param name="outBufferSize"></param>
        /// <param name="bytesReturned"></param>
        /// <param name="overlapped"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(
            IntPtr device, 
            uint fileSystemControl, 
            ref short inBuffer, 
            uint inBufferSize, 
            IntPtr outBuffer, 
            uint outBufferSize, 
            out uint bytesReturned, 
            IntPtr overlapped);

        /// <summary>
        /// Create directory. Creates new compressed directory if not exists.
        /// </summary>
        /// <param name="lpPathName"></param>
        /// <param name="compression"></param>
        /// <param name="lpSecurityAttributes"></param>
        public static void CreateCompressedDirectory(string lpPathName, short compression = COMPRESSION_FORMAT_DEFAULT, DirectorySecurity lpSecurityAttributes = null)
        {
            // Existing directories are kept as they are, including their security;
            // lpSecurityAttributes applies only to a new one.
            if (!Directory.Exists(lpPathName))
            {
                if (lpSecurityAttributes == null)
                    Directory.CreateDirectory(lpPathName);
                else
                    Directory.CreateDirectory(lpPathName, lpSecurityAttributes);
            }
            
            // ignoreAnyException true means the compression step never throws here; the directory
            // stays created even if compression cannot be set.
            SetDirectoryCompressed(lpPathName, compression, true, true, true);
        }

        // --------------------------------------------------
        /// <summary>
        /// Sets existing directory to be compressed or not compressed. By default ignores unsuccessful compress-state writings.
        /// </summary>
        /// <param name="lpPathName"></param>
        /// <param name="compression"></param>
        /// <param name="ignoreSharingViolation"></param>
        /// <param name="ignoreDeviceIoControlErrors"></param>
        /// <param name="ignoreAnyException"></param>
        public static void SetDirectoryCompressed(string lpPathName, short compression = COMPRESSION_FORMAT_DEFAULT,
            bool ignoreSharingViolation = true, bool ignoreDeviceIoControlErrors = true, bool ignoreAnyException = false)
        {
            // Set once the handle is valid; the catch uses it to tell a failed open from a failed
            // control call.
            bool directoryHandleOpened = false;
            try
            {
                using (var handle = OpenDirectoryHandle(lpPathName))
                {
                    if (handle.IsInvalid)
                    {
                        // Read right after CreateFile, since the last-error value belongs to the
                        // most recent P/Invoke and a later call could replace it.
                        int nativeErrorCode = Marshal.GetLastWin32Error();
                        throw new Win32Exception(nativeErrorCode, "Failed to open directory handle for '" + lpPathName + "': " + new Win32Exception(nativeErrorCode).Message);
                    }
                    directoryHandleOpened = true;

                    uint bytesReturned;
                    const int FILE_DEVICE_FILE_SYSTEM = 0x00000009;
                    // The control code packs device type into the high 16 bits, access into bits
                    // 14-15, function into bits 2-13 and method into bits 0-1, as Windows control
                    // codes are laid out; the input is the two-byte compression format and no
                    // output buffer is used.
                    bool couldMakeDirCompressed = DeviceIoControl(handle.DangerousGetHandle(), 
                        (FILE_DEVICE_FILE_SYSTEM << 16) | (3 << 14) | (16 << 2) | (0), 
                        ref compression, sizeof(short),
                        IntPtr.Zero, 0,
                        out bytesReturned, IntPtr.Zero);
                    if (!couldMakeDirCompressed)
                    {
                        int nativeErrorCode = Marshal.GetLastWin32Error();
                        throw new Win32Exception(nativeErrorCode, "Failed to set compression on '" + lpPathName + "': " + new Win32Exception(nativeErrorCode).Message);
                    }
                }
            }
            catch (Win32Exception ex)
            {
                if (ignoreAnyException)
                    return;

                // Errors after the handle opened come from DeviceIoControl and follow
                // ignoreDeviceIoControlErrors alone.
                if (directoryHandleOpened)
                {
                    if (ignoreDeviceIoControlErrors)
                        return;
                    throw;
                }

                int nativeErrorCode = ex.NativeErrorCode;

                const int SHARING_VIOLATION = 32;   // 0x00000020  32
                const int ACCESS_DENIED = 5;        // 0x00000005   5
                // Open failures with access denied or a sharing violation are skipped when
                // ignoreSharingViolation is true; with no sharing allowed, any other open handle
                // on the directory yields a sharing violation. Example: code 32 returns quietly,
                // any other code is rethrown.
                if ((nativeErrorCode == ACCESS_DENIED || nativeErrorCode == SHARING_VIOLATION) && ignoreSharingViolation)
                    return;

                // A rethrow from this catch is not caught by the catch below.
                throw;
            }
            catch (Exception)
            {
                // Exceptions other than Win32Exception follow ignoreAnyException alone.
                if (ignoreAnyException)
                    return;
                throw;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa363858
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static SafeFileHandle OpenDirectoryHandle(string path)
        {
            const uint GENERIC_READ         = 0x80000000;
            const uint GENERIC_WRITE        = 0x40000000;
            const uint FILE_SHARE_NONE      = 0x00000000;
            const uint OPEN_EXISTING        = 0x00000003;
            // Backup semantics is what lets CreateFile open a directory rather than a file; the
            // handle is opened for read and write with no sharing.
            const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

            return CreateFile(path, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_NONE,
                              IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero);
        }
	}
}
