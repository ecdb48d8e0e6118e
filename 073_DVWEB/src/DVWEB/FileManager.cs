/*
 * Resolves a query string that names a shared-folder entry into a physical path, checks the user's
 * rights on that shared folder for the requested action, and then saves, uploads, moves, deletes
 * or creates directories through ZalviroFileManagement. The save, upload, move, delete and
 * create-directory methods all reach the file system through GetSystemFilePath, which calls
 * GetFileItemOutInfo, so the rights check runs before any write. GetFolderContent is a separate
 * path for a folder browser. It keeps listings inside the configured root folders and uses
 * IsUnderRoot and MakeRelativePath to split the current path into breadcrumb parts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using DVBLL;
using ZalviRo.Driver.Interop;
using ZalviRo.Driver.WCF;

namespace DVWEB
{
    /// <summary>
    /// Turns query strings that identify a shared-folder entry into physical paths, checks the
    /// user's group rights for the requested action, and carries out file operations through
    /// ZalviroFileManagement.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// Asks DWDisplay to resolve the menu, shared folder and file item described by the query
        /// string, then requires every flag of action to be present in the folder's Rights: Write
        /// against Read|Write passes, and Write|Delete against Write fails. When no shared folder
        /// is found no check is made, and the returned item may be null.
        /// </summary>
        internal static DVFileItem GetFileItemOutInfo(NameValueCollection queryString, DVActionType action, out DVMenuSharedFolderItem dvMenuSharedFolderItem)
        {
            DVUser dvUser = DWState.DVUser;

            DVMenu dvMenu = null;
            dvMenuSharedFolderItem = null;
            DVMenuItem dvMenuItem = null;
            DVFileItem dvFileItemIn = null, dvFileItemOut = null;
            DVMenuItem dvMenuItemOut = null;

            DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, queryString, false, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem,
                                           ref dvFileItemIn, ref dvFileItemOut, ref dvMenuItemOut);

            if (dvMenuSharedFolderItem != null && (action & dvMenuSharedFolderItem.Rights) != action)
            {
                throw new UnauthorizedAccessException("None of the user groups to which the current user belongs to has the right to write in a shared folder.");
            }

            return dvFileItemOut;
        }

        /// <summary>
        /// Overload for a raw query string as sent by the browser.
        /// </summary>
        internal static DVFileItem GetFileItemOutInfo(string queryString, DVActionType action, out DVMenuSharedFolderItem dvMenuSharedFolderItem)
        {
            return GetFileItemOutInfo(HttpUtility.ParseQueryString(queryString), action, out dvMenuSharedFolderItem);
        }

        /// <summary>
        /// Returns the physical path together with the item and shared folder it came from. An
        /// existing item gives its own file path. Otherwise the path is built from the query
        /// string's relative path (empty when absent), which lets uploads and new directories
        /// target entries that do not exist yet.
        /// </summary>
        internal static structFileItem GetSystemFilePath(NameValueCollection queryString, DVActionType action)
        {
            DVMenuSharedFolderItem dvMenuSharedFolderItem = null;
            DVFileItem dvFileItem = GetFileItemOutInfo(queryString, action, out dvMenuSharedFolderItem);

            if (dvMenuSharedFolderItem != null)
            {
                if (action != (dvMenuSharedFolderItem.Rights & action))
                    throw new UnauthorizedAccessException();

                var relPath = DVQS.GetRelativePath(queryString) ?? "";
                var systemPath = dvFileItem != null ? dvMenuSharedFolderItem.GetFilePath(dvFileItem) : dvMenuSharedFolderItem.GetFullFilePath(relPath, true);

                if (dvFileItem == null)
                {
                    // A minimal item holding only RelPath is built, so the returned dvFileItem is
                    // not null whenever a shared folder was found.
                    dvFileItem = new DVFileItem();
                    dvFileItem.RelPath = relPath;
                }

                return new structFileItem(systemPath, dvFileItem, dvMenuSharedFolderItem);
            }
            // No shared folder matched the query string; this is reported as a missing file rather
            // than as a rights failure.
            throw new FileNotFoundException();
        }

        internal static string GetSystemPath(string queryString, DVActionType action)
        {
            var qs = HttpUtility.ParseQueryString(queryString);
            return GetSystemFilePath(qs, action).systemPath;
        }

        internal static structFileItem GetStructFileItem(NameValueCollection queryString, DVActionType action)
        {
            return GetSystemFilePath(queryString, action);
        }

        /// <summary>
        /// Passes the password held in DWCookie.PWD along with the user.
        /// </summary>
        internal static void UpdateCnDODataDatabase(DVUser dvUser, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFileItemOut)
        {
            DVOData.UpdateCnDODataDatabase(dvUser, DWCookie.PWD, dvMenuSharedFolderItem, dvFileItemOut);
        }

        /// <summary>
        /// Each call creates and disposes its own ZalviroFileManagement instance.
        /// </summary>
        public static bool FileExists(string path)
        {
            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                return cdfm.FileExists(path);
            }
        }

        public static bool DirectoryExists(string path)
        {
            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                return cdfm.DirectoryExists(path);
            }
        }

        /// <summary>
        /// Selects how SaveFile reads the content string; Unknown has no branch there, so it saves
        /// nothing.
        /// </summary>
        public enum Encoding
        {
            Unknown = -1,
            JSON = 0,
            Text = 1,
            WFV = 2,
            PNG = 3,
            FMT = 4,
        }

        /// <summary>
        /// The write right is checked before the switch, so an unauthorized call throws even for
        /// Unknown. JSON, PNG and Text pass the string unchanged to the matching save call. WFV and
        /// FMT expect base64, and Convert.FromBase64String throws FormatException on malformed
        /// input before anything is written.
        /// </summary>
        public static void SaveFile(string queryString, string content, Encoding encoding)
        {
            structFileItem fileItemStruct = GetStructFileItem(HttpUtility.ParseQueryString(queryString), DVActionType.Write);

            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                switch (encoding)
                {
                    case Encoding.JSON:
                        cdfm.SaveFileJSON(fileItemStruct.systemPath, content);
                        return;

                    case Encoding.PNG:
                        cdfm.SaveFilePNG(fileItemStruct.systemPath, content);
                        return;

                    case Encoding.Text:
                        cdfm.SaveFileText(fileItemStruct.systemPath, content);
                        return;

                    case Encoding.WFV:
                    {
                        byte[] data = Convert.FromBase64String(content);
                        cdfm.SaveFileWFV(fileItemStruct.systemPath, data);

                        // Runs only after the file is written, so a failed save leaves the
                        // database untouched; FMT and the other formats skip this step.
                        UpdateCnDODataDatabase(DWState.DVUser, fileItemStruct.dvSharedFolder, fileItemStruct.dvFileItem);

                        return;
                    }

                    case Encoding.FMT:
                    {
                        byte[] data = Convert.FromBase64String(content);
                        cdfm.SaveFile(fileItemStruct.systemPath, data);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Places the upload inside the folder named by the query string: folder "docs" and file
        /// "a.wfv" give the relative path "docs/a.wfv", and an empty folder gives "a.wfv".
        /// Path.GetFileName strips any client-side directory from the posted name before the
        /// allow-list check.
        /// </summary>
        public static void UploadFile(HttpPostedFile file, NameValueCollection qs)
        {
            string fileName = Path.GetFileName(file.FileName);

            if (!Global.IsDragDropFileAllowed(fileName))
            {
                throw new Exception("Operation not supported!");
            }

            string newRelPath = DVQS.GetRelativePath(qs);
            if (!string.IsNullOrEmpty(newRelPath))
                newRelPath += "/";
            newRelPath += fileName;
            // Copies the collection before changing the relative path, so the caller's query
            // string, which may be the read-only Request.QueryString, is left unchanged.
            qs = new NameValueCollection(qs);
            DVQS.SetRelativePath(qs, newRelPath);

            structFileItem fileItemStruct = GetStructFileItem(qs, DVActionType.Write);

            // With erasefile=1 the existence check is skipped and an existing file is overwritten;
            // otherwise a name clash throws.
            if (qs["erasefile"] != "1")
            {
                string p1 = Path.Combine(
                    fileItemStruct.dvSharedFolder.PhysicalPath, newRelPath ?? ""
                );

                if (FileExists(p1))
                {
                    throw new Exception("FileExists");
                }
            }
            
            byte[] data;
            using (var inputStream = new BinaryReader(file.InputStream))
            {
                // Reads the whole posted stream into memory; the length is cast to int, so it must
                // fit in Int32.
                data = inputStream.ReadBytes((int)file.InputStream.Length);
            }

            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                // The extension test ignores case, so ".WFV" uploads also update the CnDOData
                // database.
                if (Path.GetExtension(fileName).ToLower() == ".wfv")
                {
                    cdfm.SaveFileWFV(fileItemStruct.systemPath, data);
                    UpdateCnDODataDatabase(DWState.DVUser, fileItemStruct.dvSharedFolder, fileItemStruct.dvFileItem);
                }
                else
                {
                    cdfm.SaveFile(fileItemStruct.systemPath, data);
                }
            }
        }

        /// <summary>
        /// Both source and destination need write rights; the source is resolved first, so a
        /// failure on it stops before the destination is looked at.
        /// </summary>
        public static void Move(string srcQueryString, string dstQueryString)
        {
            string srcSystemPath = GetSystemPath(srcQueryString, DVActionType.Write);
            string dstSystemPath = GetSystemPath(dstQueryString, DVActionType.Write);

            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                cdfm.Move(srcSystemPath, dstSystemPath, true);
            }
        }

        /// <summary>
        /// Needs the Delete right. A non-null authorizedExtensions refuses directories outright and
        /// allows only files whose extension, dot included (".txt"), is in the list, compared
        /// case-sensitively. A null list allows directories and files of any extension.
        /// </summary>
        public static void Delete(string queryString, string[] authorizedExtensions)
        {
            string systemPath = GetSystemPath(queryString, DVActionType.Delete);

            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                if (cdfm.DirectoryExists(systemPath))
                {
                    if (authorizedExtensions != null)
                        throw new UnauthorizedAccessException();
                    cdfm.DeleteDirectory(systemPath, true);
                    return;
                }

                if (authorizedExtensions != null && !authorizedExtensions.Contains(Path.GetExtension(systemPath)))
                    throw new UnauthorizedAccessException();

                cdfm.DeleteFile(systemPath);
            }
        }

        /// <summary>
        /// Needs the write right. An existing directory throws IOException instead of succeeding
        /// silently, and existence is tested with System.IO.Directory rather than through
        /// ZalviroFileManagement.
        /// </summary>
        public static void CreateDirectory(string queryString)
        {
            string systemPath = GetSystemPath(queryString, DVActionType.Write);

            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                if (!Directory.Exists(systemPath))
                    cdfm.CreateDirectory(systemPath);
                else
                    throw new IOException("A directory with the same name already exists.", 82);
            }
        }

        #region MakeRelativePath()
        /// <summary>
        /// Relies on Uri.MakeRelativeUri, so a trailing separator on fromPath matters: from
        /// "C:\Data\" to "C:\Data\A\b.txt" gives "A\b.txt", while from "C:\Data" it gives
        /// "Data\A\b.txt". Both paths must be absolute, or the Uri constructor throws.
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            // MakeRelativeUri escapes characters such as spaces as %20; unescaping restores the
            // real file names.
            string relativePath = Uri.UnescapeDataString(
                fromUri.MakeRelativeUri(toUri)
                       .ToString()
            );

            // Uri results use '/', so file paths are switched back to the platform separator.
            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }
        #endregion

        /// <summary>
        /// Lists a folder for the browser, limited to the '|'-separated roots in
        /// Global.RENRINOWorkingFolder, which may contain environment variables. An empty, missing or
        /// outside path yields the list of roots, and a file path lists its containing folder.
        /// </summary>
        public static ZalviRoFolderContent GetFolderContent(string path, string extension, bool bOnlylFolders)
        {
            ZalviRoFolderContent ret;

            ret = new ZalviRoFolderContent();

            ret.FolderPath = path;
            ret.PathPaths = null;

            // With no roots configured nothing can be browsed, so an empty list is returned
            // whatever the path.
            if (string.IsNullOrEmpty(Global.RENRINOWorkingFolder))
            {
                ret.Files = new List<ZalviRoFile>().ToArray();
                return ret;
            }

            string[] folders = Global.RENRINOWorkingFolder.Split('|');

            ZalviRoFile[] files;

            if (!string.IsNullOrEmpty(path))
            {
                path = Environment.ExpandEnvironmentVariables(path);

                // A path naming a file is narrowed to its folder, so the listing shows that file's
                // siblings; ret.FolderPath is taken from the unexpanded path the caller sent.
                if (FileExists(Environment.ExpandEnvironmentVariables(path)))
                {
                    ret.FolderPath = Path.GetDirectoryName(ret.FolderPath);
                    path = Path.GetDirectoryName(path);
                }
                else if (!DirectoryExists(path))
                {
                    // A path that is neither a file nor a folder falls back to the root list
                    // below.
                    path = ret.FolderPath = null;
                }

                if (path != null)
                {
                    // Normalized before the root test, so ".." segments cannot leave a root while
                    // still matching its prefix.
                    path = Path.GetFullPath(path);
                    if (!folders.Any(x => IsUnderRoot(path, x)))
                    {
                        path = ret.FolderPath = null;
                    }
                    else
                    {
                        var list = new List<string>();
                        var prefix = folders.First(x => IsUnderRoot(path, x));
                        list.Add(prefix);
                        // The first matching root becomes the breadcrumb head in its configured,
                        // unexpanded form, and the appended backslash makes MakeRelativePath
                        // return only the part below it. With root "C:\Work" and path
                        // "C:\Work\Proj\x", PathPaths is ["C:\Work", "Proj", "x"]. When the path
                        // is the root itself, the remainder is empty and an empty last part is
                        // added.
                        var rest = MakeRelativePath(Environment.ExpandEnvironmentVariables(prefix).TrimEnd(new char[] { '\\' }) + @"\", path);
                        list.AddRange(rest.Split('\\'));
                        ret.PathPaths = list.ToArray();
                    }
                }
            }

            // Root list: each configured entry becomes a folder named by its raw text, and the
            // entries are sorted by name.
            if (string.IsNullOrEmpty(path))
            {
                // sort

                List<ZalviRoFile> lsFiles = new List<ZalviRoFile>();
                foreach (var f in folders)
                {
                    ZalviRoFile folder;
                    folder = new ZalviRoFile();
                    folder.FileName = f;
                    folder.IsFolder = true;
                    lsFiles.Add(folder);
                }
                ret.Files = lsFiles.OrderBy(f => f.FileName).ToArray();

                return ret;
            }

            // No extension filter means every file is listed.
            if (string.IsNullOrEmpty(extension))
            {
                extension = "*";
            }

            files = DVMenuBuilder.GetFolderContent(path, extension);

            // Filtering to folders happens after DVMenuBuilder returns its listing.
            if (bOnlylFolders)
            {
                files = files.Where(x => x.IsFolder == true).ToArray();
            }

            ret.Files = files;

            return ret;
        }

        // path is a full path; root may hold environment variables.
        private static bool IsUnderRoot(string path, string root)
        {
            // The separator appended to both sides stops a sibling such as "C:\Work2" from
            // matching root "C:\Work", while "C:\Work" itself still matches; case is ignored.
            var r = Path.GetFullPath(Environment.ExpandEnvironmentVariables(root)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var p = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return p.StartsWith(r, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Lists the FMT files belonging to the session user, looked up by user name.
        /// </summary>
        public static string[] GetUserFMTsFiles()
        {
            var username = DWState.DVUser.User;
            using (ZalviroFileManagement cdfm = new ZalviroFileManagement())
            {
                return cdfm.GetUserFMTFiles(username);
            }
        }
    }
}
