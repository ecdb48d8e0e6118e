/*
 * Turns a query string that names a menu shared folder and an item into a physical system path. It
 * throws unless the requested action is covered by that folder's rights, and then saves, uploads,
 * moves, deletes or creates entries through a file-management object. GetFileItemOutInfo locates
 * the items, and GetSystemFilePath builds the path record that every operation goes through before
 * touching storage. Writing .wfv content also calls DVOData to update its database with the cookie
 * password. GetFolderContent browses folders, limited to the '|'-separated working folders from
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Collections.Specialized;
using DVBLL;
using Microsoft.XmlRpc;
using System.Web;
using System.IO;
using System.Web.Hosting;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.Interop;

namespace DVWEB
{
  public class FileManager
  {

    /// <summary>
    /// Resolves the menu, shared folder and items from the query string for the session user. When
    /// no shared folder is found, no rights check runs: the out parameter stays null and the
    /// returned item may be null.
    /// </summary>
    internal static DVFileItem GetFileItemOutInfo(NameValueCollection queryString, DVActionType action, out DVMenuSharedFolderItem dvMenuSharedFolderItem)
    {
      DVUser dvUser = DWState.DVUser;

      DVMenu dvMenu = null;
      dvMenuSharedFolderItem = null;

      DVMenuItem dvMenuItem = null;
      DVFileItem dvFileItem = null;

      DVFileItem dvFileItemOut = null;
      DVMenuItem dvMenuItemOut = null;

      DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, queryString, false, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemOut, ref dvMenuItemOut);

      // This is a bit-mask test: every flag in action must also be set in Rights. For example, if
      // action asks for Write and Rights holds only Read, then action & Rights differs from
      // action, so the call throws.
      if (dvMenuSharedFolderItem != null && action != (action & dvMenuSharedFolderItem.Rights))
        throw new UnauthorizedAccessException();

      return dvFileItemOut;
    }

    /// <summary>
    /// Same lookup, taking a raw query string that HttpUtility parses into a collection first.
    /// </summary>
    internal static DVFileItem GetFileItemOutInfo(string queryString, DVActionType action, out DVMenuSharedFolderItem dvMenuSharedFolderItem)
    {
      return FileManager.GetFileItemOutInfo(HttpUtility.ParseQueryString(queryString), action, out dvMenuSharedFolderItem);
    }

    /// <summary>
    /// Throws FileNotFoundException when the query string names no shared folder. The returned
    /// record always carries a file item.
    /// </summary>
    internal static structFileItem GetSystemFilePath(NameValueCollection queryString, DVActionType action)
    {
      DVMenuSharedFolderItem dvMenuSharedFolderItem;
      DVFileItem dvFileItemOut = GetFileItemOutInfo(queryString, action, out dvMenuSharedFolderItem);

      if (dvMenuSharedFolderItem != null)
      {
        if (action != (action & dvMenuSharedFolderItem.Rights))
          throw new UnauthorizedAccessException();

        // A query string with no relative path is treated as the folder root ("").
        string relativePath = DVQS.GetRelativePath(queryString) ?? "";

        // An existing item gets its path from the folder. Otherwise the path is built from the
        // relative path alone, so targets that do not exist yet, such as new uploads or
        // directories, still resolve.
        string strSystemPath = dvFileItemOut != null ? dvMenuSharedFolderItem.GetFilePath((DVFileItem)dvFileItemOut) : dvMenuSharedFolderItem.GetFullFilePath(relativePath, true);

        if (dvFileItemOut == null)
        {
          // A placeholder item carrying only the relative path keeps dvFileItem non-null for
          // callers such as UpdateCnDODataDatabase.
          dvFileItemOut = new DVFileItem();
          dvFileItemOut.RelPath = relativePath;
        }



        return new structFileItem(strSystemPath, dvFileItemOut, dvMenuSharedFolderItem);
      }
      else
        throw new FileNotFoundException();
    }


    internal static string GetSystemPath(string queryString, DVActionType action)
    {
      structFileItem structFileItem = GetSystemFilePath(HttpUtility.ParseQueryString(queryString), action);
      return structFileItem.systemPath;
    }

    internal static structFileItem GetStructFileItem(NameValueCollection queryString, DVActionType action)
    {
      structFileItem structFileItem = GetSystemFilePath(queryString, action);
      return structFileItem;
    }

    /// <summary>
    /// Passes the password stored in the cookie along with the user.
    /// </summary>
    internal static void UpdateCnDODataDatabase(DVUser dvUser, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFileItemOut)
    {
      DVOData.UpdateCnDODataDatabase(dvUser, DWCookie.PWD, dvMenuSharedFolderItem, dvFileItemOut);
    }

    public static bool FileExists(string path)
    {
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      return zalviro.FileExists(path);
    }

    public static bool DirectoryExists(string path)
    {
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      return zalviro.DirectoryExists(path);
    }

    /// <summary>
    /// Unknown is -1; the other members take 0 to 4 in declared order.
    /// </summary>
    public enum Encoding
    {
      JSON,
      Text,
      WFV,
      PNG,
      FMT,
      Unknown = -1
    }

    /// <summary>
    /// Requires Write rights on the target. Text, JSON and PNG content is passed through as a
    /// string, while WFV and FMT content must be base64. An invalid base64 string throws
    /// FormatException before anything is written.
    /// </summary>
    public static void SaveFile(string queryString, string content, FileManager.Encoding encoding)
    {
      structFileItem structFileItem = GetStructFileItem(HttpUtility.ParseQueryString(queryString), DVActionType.Write);
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      switch (encoding)
      {
        case FileManager.Encoding.Text:
          zalviro.SaveFileText(structFileItem.systemPath, content);
          break;
        case FileManager.Encoding.JSON:
          zalviro.SaveFileJSON(structFileItem.systemPath, content);
          break;
        case FileManager.Encoding.PNG:
          zalviro.SaveFilePNG(structFileItem.systemPath, content);
          break;
        case FileManager.Encoding.WFV:
          {
            byte[] bytes = Convert.FromBase64String(content);
            zalviro.SaveFileWFV(structFileItem.systemPath, bytes);
            DVUser dvUser = DWState.DVUser;
            // Runs only after the WFV save returns, so a failed save leaves the database
            // untouched.
            FileManager.UpdateCnDODataDatabase(dvUser, structFileItem.dvSharedFolder, structFileItem.dvFileItem);
            break;
          }
        case FileManager.Encoding.FMT:
          {
            byte[] bytes = Convert.FromBase64String(content);
            zalviro.SaveFile(structFileItem.systemPath, bytes);
            break;
          }
        // Unknown, or any value outside the enum, saves nothing and raises no error.
        default:
          return;
      }
    }

    /// <summary>
    /// Stores a posted file inside the folder named by the query string, under its relative path.
    /// Path.GetFileName drops any client-side directories from the posted name. For example,
    /// relative path "reports" and file "a.wfv" become "reports/a.wfv".
    /// </summary>
    public static void UploadFile(HttpPostedFile file, NameValueCollection qs)
    {
      string strFileName = Path.GetFileName(file.FileName);
      if (!Global.IsDragDropFileAllowed(strFileName))
        throw new Exception("Operation not supported!");
      string relativePath = DVQS.GetRelativePath(qs);
      if (!string.IsNullOrEmpty(relativePath))
        relativePath += "/";
      string str = relativePath + strFileName;
      // Works on a copy, so the caller's collection keeps its original relative path.
      qs = new NameValueCollection(qs);
      DVQS.SetRelativePath(qs, str);
      structFileItem structFileItem = GetStructFileItem(qs, DVActionType.Write);
      // Unless erasefile=1, an existing file with that name aborts the upload with the message
      // "FileExists".
      if (qs["erasefile"] != "1")
      {
        string str1 = Path.Combine(Path.Combine(structFileItem.dvSharedFolder.PhysicalPath, relativePath ?? ""), strFileName);
        if (FileExists(str1))
          throw new Exception("FileExists");
      }
      byte[] numArray;
      // Reads the whole stream into memory; a length above int.MaxValue does not fit the cast.
      using (BinaryReader binaryReader = new BinaryReader(file.InputStream))
        numArray = binaryReader.ReadBytes((int)file.InputStream.Length);
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      // The extension test ignores case, so ".WFV" also triggers the database update.
      if (Path.GetExtension(strFileName).ToLower() == ".wfv")
      {
        zalviro.SaveFileWFV(structFileItem.systemPath, numArray);
        DVUser dvUser = DWState.DVUser;
        FileManager.UpdateCnDODataDatabase(dvUser, structFileItem.dvSharedFolder, structFileItem.dvFileItem);
      }
      else
        zalviro.SaveFile(structFileItem.systemPath, numArray);
    }

    /// <summary>
    /// Both ends need Write rights. The source is resolved first, so a rights failure on it throws
    /// before the destination is looked at.
    /// </summary>
    public static void Move(string srcQueryString, string dstQueryString)
    {
      string srcSystemFilePath = GetSystemPath(srcQueryString, DVActionType.Write);
      string dstSystemFilePath = GetSystemPath(dstQueryString, DVActionType.Write);
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      zalviro.Move(srcSystemFilePath, dstSystemFilePath, true);
    }

    /// <summary>
    /// Directories are deleted recursively, but only when authorizedExtensions is null. A file is
    /// deleted when the list is null or contains its exact extension with the dot. For example,
    /// with {".txt"}, "x.TXT" throws because the comparison is case-sensitive.
    /// </summary>
    public static void Delete(string queryString, string[] authorizedExtensions)
    {
      string systemPath = GetSystemPath(queryString, DVActionType.Delete);
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      if (zalviro.DirectoryExists(systemPath))
      {
        if (authorizedExtensions != null) throw new UnauthorizedAccessException();
        zalviro.DeleteDirectory(systemPath, true);
      }
      else
      {
        if (authorizedExtensions != null && !authorizedExtensions.Contains(Path.GetExtension(systemPath)))
        {
          throw new UnauthorizedAccessException();
        }
        zalviro.DeleteFile(systemPath);
      }
    }
    /// <summary>
    /// Needs Write rights. The existence check uses System.IO directly and throws IOException with
    /// error code 82 when the directory is already there.
    /// </summary>
    public static void CreateDirectory(string queryString)
    {
      string systemPath = FileManager.GetSystemPath(queryString, DVActionType.Write);
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      if (Directory.Exists(systemPath))
        throw new IOException("A directory with the same name already exists.", 82);

      zalviro.CreateDirectory(systemPath);
    }

    /// <summary>
    /// Builds a relative path by comparing the two paths as URIs. fromPath needs a trailing
    /// separator to count as a folder. For example, "C:\Work\" to "C:\Work\a\b" gives "a\b";
    /// without the trailing backslash, "Work" would be treated as a file and dropped from the base.
    /// </summary>
    public static string MakeRelativePath(string fromPath, string toPath)
    {
      if (string.IsNullOrEmpty(fromPath))
        throw new ArgumentNullException("fromPath");
      if (string.IsNullOrEmpty(toPath))
        throw new ArgumentNullException("toPath");


      Uri fromUri = new Uri(fromPath);
      Uri toUri = new Uri(toPath);

      // Paths with different URI schemes have no common base, so the target comes back as given.
      if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

      Uri relativeUri = fromUri.MakeRelativeUri(toUri);
      // Unescaping turns URI escapes such as %20 back into the characters of the path.
      String relativePath = Uri.UnescapeDataString(relativeUri.ToString());

      if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
      {
        relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
      }

      return relativePath;
    }

    /// <summary>
    /// Returns the entries of a folder that lies inside a configured working folder. Any other path
    /// falls back to listing the working folders themselves. PathPaths starts with the matching
    /// working-folder entry as configured and then holds each relative segment. For example,
    /// "%DATA%" expanding to "D:\Data" with path "D:\Data\x\y" gives ["%DATA%", "x", "y"].
    /// </summary>
    public static ZalviRoFolderContent GetFolderContent(string path, string extension, bool bOnlylFolders)
    {
      ZalviRoFolderContent result = new ZalviRoFolderContent();

      result.FolderPath = path;
      result.PathPaths = null;

      // With no working folder configured, nothing can be browsed, so the file list is empty.
      if (string.IsNullOrEmpty(Global.RENRINOWorkingFolder))
      {
        result.Files = new List<ZalviRoFile>().ToArray();
        return result;
      }

      string[] workingfolders = Global.RENRINOWorkingFolder.Split('|');

      if (!string.IsNullOrEmpty(path))
      {
        path = Environment.ExpandEnvironmentVariables(path);

        if (FileExists(Environment.ExpandEnvironmentVariables(path)))
        {
          // FolderPath keeps the caller's unexpanded form, while path holds the expanded one.
          result.FolderPath = Path.GetDirectoryName(result.FolderPath);
          path = Path.GetDirectoryName(path);
        }
        else if (!DirectoryExists(path))
        {
          // A path that is neither a file nor a directory is dropped, so the working-folder list
          // is returned.
          result.FolderPath = path = null;
        }

        if (path != null)
        {
          path = Path.GetFullPath(path);
          // A backslash is appended to both sides so that a prefix must end on a folder boundary.
          // For example, "C:\Work2" does not match "C:\Work". The test ignores case, and
          // environment variables in the configured entries are expanded first.
          if (!workingfolders.Any(x => (path.TrimEnd('\\') + '\\').StartsWith(Environment.ExpandEnvironmentVariables(x).TrimEnd('\\') + '\\', StringComparison.InvariantCultureIgnoreCase)))
          {
            result.FolderPath = path = null;
          }
          else
          {
            List<string> pathsPaths = new List<string>();
            pathsPaths.Add(workingfolders.First(x => (path.TrimEnd('\\') + '\\').StartsWith(Environment.ExpandEnvironmentVariables(x).TrimEnd('\\') + '\\', StringComparison.InvariantCultureIgnoreCase)));
            pathsPaths.AddRange(MakeRelativePath(Environment.ExpandEnvironmentVariables(pathsPaths.Last()).TrimEnd('\\') + '\\', path).Split('\\'));
            result.PathPaths = pathsPaths.ToArray();
          }
        }
      }

      // No usable path: list every working folder as a folder entry, sorted by name.
      if (string.IsNullOrEmpty(path))
      {
        var list = new List<ZalviRoFile>();        
        foreach (var workingfolder in workingfolders)
          list.Add(new ZalviRoFile { FileName = workingfolder, IsFolder = true });
        result.Files = list.OrderBy(f => f.FileName).ToArray();
        return result;
      }
      // An empty extension filter means every file.
      if (string.IsNullOrEmpty(extension)) extension = "*";

      ZalviRoFile[] files = DVMenuBuilder.GetFolderContent(path, extension);
      if (bOnlylFolders == true)
        files = files.Where(x => x.IsFolder == true).ToArray();
      result.Files = files;
      return result;
    }


    /// <summary>
    /// Lists FMT files for the session user's name.
    /// </summary>
    public static string[] GetUserFMTsFiles()
    {
      string user = DWState.DVUser.User;
      ZalviroFileManagement zalviro = new ZalviroFileManagement();
      string[] paths = zalviro.GetUserFMTFiles(user);
      return paths;
    }
  }
}
