/*
 * Handles the service's file and web-menu work: it saves uploaded bytes or base64 images to disk,
 * lists folder contents and per-user .fmt files, and converts menus between a menu file and an
 * in-memory ZalviRoMenu tree. To load a menu, the wrapper library exports the menu file to a
 * temporary XML file, and GetNewMenuItem and LoadMenuItem then rebuild the item tree from it.
 * Saving runs the other way: CreateZalviRoMenuItemNode builds XML that MenuXMLToWMUFile turns back
 * into a menu file. Both directions first call loadWebMenuWrapperDllFile, which is guarded by
 * _WebMenuWrappersDllIsLoaded. GetNewMenuItem reads the icon-migration state that
 * InitMigrationSettings sets, so that call must come before a load for icons to be copied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using ZalviRo.Core;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using ZalviRo.RENRINO.Project;
using System.Security.Principal;
using System.Security.AccessControl;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Configuration.Common;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, Secure.ILastExports, OAuth2.IOAuth2Module, IFileManager, MenuBuilder.IMenuBuilderManager, Secure.IHomePage, Secure.IRSSFeeds, Secure.ISecure, Secure.IRights, Secure.IDDIs, Secure.IMenus, Secure.IProperties, Secure.ICompanies, Secure.IGroups, Secure.IUsers, Secure.IUsersGroups
    {
        /// <summary>
        /// Decodes a base64 string into an image and writes it to disk as PNG. Whatever format the
        /// decoded bytes were in, the image is re-encoded, so a JPEG upload still ends up as PNG
        /// data at the resolved path.
        /// </summary>
        public void SaveFilePNG(string filePath, string content)
        {
            Init();

            // The second argument is passed as true. The returned path replaces the caller's value
            // and is the one opened for writing below.
            filePath = GetFullPathFilePath(filePath, true);

            // Convert.FromBase64String throws FormatException on text that is not valid base64,
            // before any file is touched.
            using (Stream ms = new MemoryStream(Convert.FromBase64String(content)))
            {
                System.Drawing.Bitmap imageToSave;
                // The Bitmap constructor throws ArgumentException when the bytes are not a
                // recognisable image. That is turned into InvalidDataException and raised
                // directly, not wrapped in a FaultException like the other methods here.
                try
                {
                    imageToSave = new System.Drawing.Bitmap(ms);
                }
                catch (ArgumentException)
                {
                    throw new InvalidDataException();
                }
                // FileMode.Create overwrites an existing file, and the file is only opened once
                // decoding has succeeded. A bad payload therefore leaves any earlier file at the
                // path unchanged.
                using (Stream saveStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    imageToSave.Save(saveStream, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Writes raw bytes to the resolved path, replacing any existing file. Every failure,
        /// including a null content array, reaches the client as a FaultException that carries only
        /// the original message.
        /// </summary>
        public void SaveFile(string filePath, byte[] content)
        {
            Init();
            try
            {
                filePath = GetFullPathFilePath(filePath, true);
                using (Stream saveStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    saveStream.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// Lists one directory level: subfolders first, then files, each group sorted by name, with
        /// files optionally filtered by extension. Environment variables in the path are expanded,
        /// so a value like %TEMP% works.
        /// </summary>
        public ZalviRoFile[] GetFolderContent(string path, string extension)
        {
            Init();

            try
            {
                // Path.GetFullPath resolves relative segments such as "..", so the prefix test
                // below sees the final location. For example, "C:\Data\..\Windows\" becomes
                // "C:\Windows\" and is refused.
                path = Path.GetFullPath(System.Environment.ExpandEnvironmentVariables(path));

                string[] forbiddenPath;
                // Paths under any of these four roots are rejected, case-insensitively. The
                // message reaches the client through the FaultException wrapper at the end.
                if ((forbiddenPath = new[] { @"C:\Windows\", @"C:\Program Files\", @"C:\Program Files (x86)\", @"C:\ProgramData\" }).Any(x => path.StartsWith(x, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new Exception("Unauthorized path");
                }

                List<ZalviRoFile> result = new List<ZalviRoFile>();
                string[] directoryEntries = Directory.GetDirectories(path);

                foreach (string directoryEntry in directoryEntries)
                {
                    // Folders get an empty Extension and IsFolder set. The filter below keeps
                    // every folder whatever extension is asked for.
                    result.Add(new ZalviRoFile() { FileName = Path.GetFileName(directoryEntry), IsFolder = true, Extension = string.Empty });
                }

                string[] fileEntries = Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly);

                foreach (string fileEntry in fileEntries)
                {
                    result.Add(new ZalviRoFile() { FileName = Path.GetFileName(fileEntry), IsFolder = false, Extension = Path.GetExtension(fileEntry) });
                }

                // An empty, null or "*" extension means no filtering. The comparison includes the
                // leading dot that Path.GetExtension returns: ".png" matches "logo.PNG", but "png"
                // matches no file, because it is compared with ".png".
                if (!string.IsNullOrEmpty(extension) && extension != "*")
                {
                    result = result.Where(x => x.IsFolder || x.Extension.ToLower() == extension.ToLower()).ToList();
                }

                // OrderByDescending on a bool puts true (folders) before false (files), and ThenBy
                // sorts each group by name.
                return result.OrderByDescending(f => f.IsFolder).ThenBy(f => f.FileName).ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }


        /// <summary>
        /// Returns the bare file names of the .fmt files in the user's subfolder of the scheduler's
        /// fmt folder, sorted by name.
        /// </summary>
        public string[] GetUserFMTFiles(string user)
        {
            try
            {

                string fmtFolder = new Settings().GetProperty("zalviro.scheduler.fmtfolder");
                // An empty setting falls back to ".", which Path.GetFullPath resolves against the
                // process's current directory.
                string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(fmtFolder) ? "." : fmtFolder);
                // Path.Combine returns the second argument unchanged when it is an absolute path.
                // An absolute user value therefore replaces the base folder and must pass the
                // containment test below.
                string userFolder = Path.GetFullPath(Path.Combine(baseFolder, user));
                // The trailing separator stops a sibling folder from passing as a child. With base
                // "C:\fmt", the path "C:\fmtx" does not start with "C:\fmt\", so it is refused.
                string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
                // The folder is accepted only if it is the base itself (for example, for an empty
                // user) or lies below it. For example, user "bob" gives "C:\fmt\bob" and is
                // allowed, while "..\bob" resolves to "C:\bob" and is refused.
                if (!string.Equals(userFolder.TrimEnd(Path.DirectorySeparatorChar), baseFolder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
                    && !userFolder.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("Unauthorized path");
                }

                // Only the top level of the user folder is searched. A missing folder makes
                // Directory.GetFiles throw DirectoryNotFoundException, which the catch turns into
                // a FaultException.
                string[] directoryEntries = Directory.GetFiles(userFolder, "*.fmt");

                return directoryEntries.Select(f => Path.GetFileName(f)).OrderBy(f => f).ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// Loads the web-menu wrapper library and initialises it, at most once while
        /// _WebMenuWrappersDllIsLoaded stays true. The ordinary DLL search directory is swapped out
        /// only for the duration of the load.
        /// </summary>
        private void loadWebMenuWrapperDllFile()
        {
            if (_WebMenuWrappersDllIsLoaded)
            {
                return;
            }

            // The buffer capacity of 255 limits how much of the current DLL search directory
            // GetDllDirectory can capture for the restore below.
            StringBuilder ret = new StringBuilder(255);
            GetDllDirectory(ret.Capacity, ret);
            // The library is looked up in the folder named by the D7VISION_PATH environment
            // variable. The call then restores the earlier search directory so that later loads in
            // the process are unaffected.
            SetDllDirectory(System.Environment.ExpandEnvironmentVariables("%D7VISION_PATH%"));
            LoadLibrary("zalviroWebMenuWrapper.dll");
            SetDllDirectory(ret.ToString());
            // Initialisation runs after the library is loaded, and the flag is set only once both
            // steps have returned.
            InitD7WMU32();

            _WebMenuWrappersDllIsLoaded = true;
        }

        /// <summary>
        /// Converts a menu file into an XML file. The export call returns null on success and an
        /// error message otherwise, and that message is raised as a plain Exception.
        /// </summary>
        protected void ExportWebMenuToXMLFile(string wmuFilePath, string xmlFilepath)
        {
            loadWebMenuWrapperDllFile();
            string ret = ExportMenuToXMLFile(wmuFilePath, xmlFilepath);
            if (ret != null)
            {
                throw new Exception(ret);
            }
        }

        /// <summary>
        /// Reads each child of output/data into a ZalviRoOutputFormat. It rebuilds the template
        /// name by putting the initialfile value in place of %1, which reverses the split that
        /// CreateZalviRoMenuItemNode performs when saving.
        /// </summary>
        protected ZalviRoOutputFormat[] GetMenuItemOutputFormats(XmlNode itemXmlNode)
        {
            List<ZalviRoOutputFormat> outputFormats = new List<ZalviRoOutputFormat>();

            foreach (XmlNode nodeNode in itemXmlNode.SelectNodes("output/data/*"))
            {
                ZalviRoOutputFormat outputFormat = new ZalviRoOutputFormat();

                outputFormat.OutFormat = ((XmlElement)nodeNode).GetAttribute("key");
                // If any of the filenameoutformat, initialfile or topic elements is missing,
                // SelectSingleNode returns null and reading InnerText throws
                // NullReferenceException.
                outputFormat.TemplateFile = nodeNode.SelectSingleNode("filenameoutformat").InnerText;
                if (outputFormat.TemplateFile.Length > 0)
                {
                    // For example, filenameoutformat "[%1]" with initialfile "sales.xls" gives
                    // TemplateFile "[sales.xls]".
                    outputFormat.TemplateFile = outputFormat.TemplateFile.Replace("%1", nodeNode.SelectSingleNode("initialfile").InnerText);
                }
                else
                {
                    // An empty format string means the initial file name is used as the whole
                    // template.
                    outputFormat.TemplateFile = nodeNode.SelectSingleNode("initialfile").InnerText;
                }
                outputFormat.Topic = nodeNode.SelectSingleNode("topic").InnerText;

                outputFormats.Add(outputFormat);
            }

            return outputFormats.ToArray();
        }

        /// <summary>
        /// Builds one menu item from its XML node. The classname attribute selects the item type
        /// and which type-specific elements are read. Every element the chosen branch expects must
        /// be present, or reading it throws. The item's children are not read here; LoadMenuItem
        /// reads them.
        /// </summary>
        protected ZalviRoMenuItem GetNewMenuItem(XmlNode node)
        {
            ZalviRoMenuItem newMenuItem = new ZalviRoMenuItem();
            // Convert.ToInt32 throws FormatException if the id text is not an integer.
            newMenuItem.ItemID = Convert.ToInt32(node.SelectSingleNode("id").InnerText);
            newMenuItem.Alias = node.SelectSingleNode("text").InnerText;
            // Only the exact text "1" counts as true. Any other value, including "true", reads as
            // false. The same rule holds for every flag in this method.
            newMenuItem.bVisible = node.SelectSingleNode("bvisible").InnerText == "1" ? true : false;
            newMenuItem.customIco = node.SelectSingleNode("customico").InnerText;
            // During migration, a custom icon is copied from the old icon folder to the new one.
            // This happens only when the icon is not already at the destination and exists at the
            // source, so existing icons are never overwritten and a missing source is skipped
            // without error.
            if (bMigrate && newMenuItem.customIco != string.Empty)
            {
                string destFile = Path.Combine(customIcoPath, newMenuItem.customIco);
                if (!File.Exists(destFile))
                {
                    string sourceFile = Path.Combine(oldCustomIcoPath, newMenuItem.customIco);
                    if (File.Exists(sourceFile))
                    {
                        File.Copy(sourceFile, destFile);
                    }
                }
            }


            string strItemClassName = node.SelectSingleNode("@classname").InnerText;

            // An unrecognised classname gives _MenuItemType.Unknown and no further fields are
            // read, so loading continues instead of failing.
            switch (strItemClassName)
            {
                case "xmlCOneMenuFolderItemData":
                    newMenuItem.ItemType = _MenuItemType.Folder;
                    break;
                case "xmlCOneMenuReportItemData":
                case "xmlCOneMenuQueryItemData":
                case "xmlCOneMenuCubeItemData":
                    // Query, report and cube items share the same fields. This inner test only
                    // picks the ItemType value.
                    if (strItemClassName == "xmlCOneMenuQueryItemData")
                    {
                        newMenuItem.ItemType = _MenuItemType.Query;
                    }
                    else if (strItemClassName == "xmlCOneMenuReportItemData")
                    {
                        newMenuItem.ItemType = _MenuItemType.Report;
                    }
                    else if (strItemClassName == "xmlCOneMenuCubeItemData")
                    {
                        newMenuItem.ItemType = _MenuItemType.Cube;
                    }

                    newMenuItem.WFVProject = node.SelectSingleNode("filename").InnerText;
                    newMenuItem.QueryOrReportName = node.SelectSingleNode("queryorreportname").InnerText;
                    // Output formats and the bhtml and bpdf flags are read for these three types
                    // and for shared folders. CreateZalviRoMenuItemNode writes them for the same
                    // four types.
                    newMenuItem.OutputFormats = GetMenuItemOutputFormats(node);
                    newMenuItem.bHTML = node.SelectSingleNode("bhtml").InnerText == "1" ? true : false;
                    newMenuItem.bPDF = node.SelectSingleNode("bpdf").InnerText == "1" ? true : false;
                    break;
                case "xmlCOneMenuStaticQueryItemData":
                    newMenuItem.ItemType = _MenuItemType.StaticQuery;
                    newMenuItem.Filename = node.SelectSingleNode("filename").InnerText;
                    break;
                case "xmlCOneMenuStaticReportItemData":
                    newMenuItem.ItemType = _MenuItemType.StaticReport;
                    newMenuItem.Filename = node.SelectSingleNode("filename").InnerText;
                    break;
                case "xmlCOneMenuStaticCubeItemData":
                    newMenuItem.ItemType = _MenuItemType.StaticCube;
                    newMenuItem.Filename = node.SelectSingleNode("filename").InnerText;
                    break;
                case "xmlCOneMenuFileLinkItemData":
                    newMenuItem.ItemType = _MenuItemType.LinkFile;
                    newMenuItem.Filename = node.SelectSingleNode("filepath").InnerText;
                    newMenuItem.MimeType = node.SelectSingleNode("mimetype").InnerText;
                    break;
                case "xmlCOneMenuURLItemData":
                    newMenuItem.ItemType = _MenuItemType.URL;
                    newMenuItem.Url = node.SelectSingleNode("url").InnerText;
                    newMenuItem.Target = node.SelectSingleNode("target").InnerText;
                    newMenuItem.bSSDLink = node.SelectSingleNode("bssdlink").InnerText == "1" ? true : false;
                    newMenuItem.SSDLinkKey = node.SelectSingleNode("ssdlinkkey").InnerText;
                    break;
                case "xmlCOneMenuSharedFolderItemData":
                    newMenuItem.ItemType = _MenuItemType.SharedFolder;
                    newMenuItem.PhysicalPath = node.SelectSingleNode("physicalpath").InnerText;
                    newMenuItem.bDisplaySubFolders = node.SelectSingleNode("bdisplaysubfolders").InnerText == "1" ? true : false;
                    newMenuItem.bHideEmptyFolders = node.SelectSingleNode("bmaskemptydirs").InnerText == "1" ? true : false;
                    newMenuItem.ShowFilesMask = node.SelectSingleNode("showfilesmask").InnerText;
                    newMenuItem.HideFilesMask = node.SelectSingleNode("hidefilesmask").InnerText;
                    newMenuItem.bHideExtension = node.SelectSingleNode("bhideextension").InnerText == "1" ? true : false;
                    newMenuItem.bShowBuilderProjectAsFolder = node.SelectSingleNode("bshowvisionprojectassubdirectory").InnerText == "1" ? true : false;
                    newMenuItem.bShowBuilderItemTypeAsFolder = node.SelectSingleNode("bshowvisionitemtypeassubdirectory").InnerText == "1" ? true : false;
                    newMenuItem.OutputFormats = GetMenuItemOutputFormats(node);
                    newMenuItem.bHTML = node.SelectSingleNode("bhtml").InnerText == "1" ? true : false;
                    newMenuItem.bPDF = node.SelectSingleNode("bpdf").InnerText == "1" ? true : false;
                    newMenuItem.bExcel2007PT = node.SelectSingleNode("bexcel2007pt").InnerText == "1" ? true : false;
                    newMenuItem.bExcelRoambi = node.SelectSingleNode("bexcelroambi").InnerText == "1" ? true : false;
                    newMenuItem.bOWC = node.SelectSingleNode("bowc").InnerText == "1" ? true : false;
                    newMenuItem.bShowFolderAsCalendar = node.SelectSingleNode("bshowfolderascalendar").InnerText == "1" ? true : false;
                    newMenuItem.DailyFilePattern = node.SelectSingleNode("dailyfilepattern").InnerText;
                    newMenuItem.MonthlyFilePattern = node.SelectSingleNode("monthlyfilepattern").InnerText;
                    newMenuItem.YearlyFilePattern = node.SelectSingleNode("yearlyfilepattern").InnerText;
                    break;
                case "xmlCOneMenuDataSelectVisionItemData":
                    newMenuItem.ItemType = _MenuItemType.WebVision;
                    // Each child of configaliases adds one alias, in document order. The child
                    // element names themselves are ignored.
                    XmlNodeList Sourcenodes = node.SelectNodes("configaliases/*");
                    List<string> strAliases = new List<string>();
                    foreach (XmlNode Sourcenode in Sourcenodes)
                    {
                        strAliases.Add(Sourcenode.InnerText);
                    }
                    newMenuItem.ConfigAliases = strAliases.ToArray();
                    newMenuItem.bAllConfigAlias = node.SelectSingleNode("ballowallsecureddatasources").InnerText == "1" ? true : false;
                    newMenuItem.bHideLocalDataSources = node.SelectSingleNode("bhidelocaldatasources").InnerText == "1" ? true : false;
                    break;
                default:
                    newMenuItem.ItemType = _MenuItemType.Unknown;
                    break;
            }

            // Every item starts with an empty child list, so LoadMenuItem can add to it without a
            // null check.
            newMenuItem.subItems = new List<ZalviRoMenuItem>();

            return newMenuItem;
        }

        protected void LoadMenuItem(ref XmlNode itemXML, ref ZalviRoMenuItem menuItem)
        {
            foreach (XmlNode subItemNode in itemXML.SelectNodes("right/data/*"))
            {
                ZalviRoMenuItem newMenuItem = GetNewMenuItem(subItemNode);
                newMenuItem.ParentItemID = menuItem.ItemID;

                menuItem.subItems.Add(newMenuItem);

                // A foreach iteration variable cannot be passed by ref in C#, so the node is first
                // copied into a local.
                XmlNode subItemNodeCopy = subItemNode;
                LoadMenuItem(ref subItemNodeCopy, ref newMenuItem);
            }
        }
        /// <summary>
        /// Turns on icon migration for later GetNewMenuItem calls and records where icons are read
        /// from and copied to. If the target folder has to be created, the NetworkService account
        /// is also given full control of it.
        /// </summary>
        public void InitMigrationSettings(string _oldCustomIcoPath, string _customIcoPath)
        {
            bMigrate = true;
            oldCustomIcoPath = _oldCustomIcoPath;
            customIcoPath = _customIcoPath;
            // The access rule is added only when the folder is created here. An existing folder
            // keeps its current permissions.
            if (!DirectoryExists(customIcoPath))
            {
                Directory.CreateDirectory(customIcoPath);
                SecurityIdentifier securitynetworkServiceIdentifier = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                DirectoryInfo dirinfo = new DirectoryInfo(customIcoPath);
                FileSystemAccessRule accessRule = new FileSystemAccessRule(securitynetworkServiceIdentifier, FileSystemRights.FullControl, AccessControlType.Allow);
                DirectorySecurity securitydir = dirinfo.GetAccessControl();
                // AddAccessRule changes only the in-memory security descriptor. The change takes
                // effect on the folder only after SetAccessControl writes it back.
                securitydir.AddAccessRule(accessRule);
                dirinfo.SetAccessControl(securitydir);
            }
        }

        /// <summary>
        /// Loads a menu file into a ZalviRoMenu. The wrapper exports it to a temporary XML file,
        /// the item tree is rebuilt from /document/root, and the temporary file is then deleted.
        /// </summary>
        public ZalviRoMenu LoadWebMenu(string mnuFilePath)
        {
            try
            {
                // Path.GetRandomFileName gives a unique name inside the configured web-portal
                // temporary folder, so separate calls do not write the same file.
                string tempXMLFile = Path.Combine(new Settings().GetProperty("zalviro.webportal.tempfolder"), Path.GetRandomFileName());
                ExportWebMenuToXMLFile(mnuFilePath, tempXMLFile);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(tempXMLFile);

                ZalviRoMenu zalviroMenu = new ZalviRoMenu();

                // NextItemID is taken straight from the file, so new items created later continue
                // numbering from the stored counter.
                zalviroMenu.NextItemID = Convert.ToInt32(xmlDoc.SelectSingleNode(@"/document/nextid").InnerText);

                XmlNode rootNode = xmlDoc.SelectSingleNode(@"/document/root");
                zalviroMenu.RootItem = GetNewMenuItem(rootNode);
                // -1 marks the root as having no parent. Every other item gets its parent's ItemID
                // in LoadMenuItem.
                zalviroMenu.RootItem.ParentItemID = -1;

                LoadMenuItem(ref rootNode, ref zalviroMenu.RootItem);

                DeleteFile(tempXMLFile);

                return zalviroMenu;
            }
            catch (Exception ex)
            {
                // The client receives a single message built from the exception chain, tagged with
                // this method's name and its declaring type.
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Writes one menu item, and a folder's children recursively, as an XML element named
        /// nodeName. It produces the classname attribute and child elements that GetNewMenuItem
        /// reads back, so any field added to one side must also be added to the other.
        /// </summary>
        private XmlElement CreateZalviRoMenuItemNode(ZalviRoMenuItem zalviroMenuItem, XmlDocument doc, string nodeName)
        {
            XmlElement itemNode = doc.CreateElement(nodeName);

            XmlElement childNode = doc.CreateElement("id");
            childNode.InnerText = zalviroMenuItem.ItemID.ToString();
            itemNode.AppendChild(childNode);

            childNode = doc.CreateElement("text");
            childNode.InnerText = zalviroMenuItem.Alias;
            itemNode.AppendChild(childNode);

            childNode = doc.CreateElement("bvisible");
            childNode.InnerText = zalviroMenuItem.bVisible ? "1" : "0";
            itemNode.AppendChild(childNode);

            // Each handled type sets its classname attribute. Types with no case here, such as
            // Unknown, are written with no classname and only the common fields.
            switch (zalviroMenuItem.ItemType)
            {
                case _MenuItemType.Folder:
                    itemNode.SetAttribute("classname", "xmlCOneMenuFolderItemData");
                    break;

                case _MenuItemType.Query:
                case _MenuItemType.Report:
                case _MenuItemType.Cube:
                    if (zalviroMenuItem.ItemType == _MenuItemType.Query)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuQueryItemData");
                    }
                    else if (zalviroMenuItem.ItemType == _MenuItemType.Report)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuReportItemData");
                    }
                    else if (zalviroMenuItem.ItemType == _MenuItemType.Cube)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuCubeItemData");
                    }

                    // WFVProject is stored under "filename", the same element that GetNewMenuItem
                    // reads into WFVProject for these three types.
                    childNode = doc.CreateElement("filename");
                    childNode.InnerText = zalviroMenuItem.WFVProject;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("queryorreportname");
                    childNode.InnerText = zalviroMenuItem.QueryOrReportName;
                    itemNode.AppendChild(childNode);
                    break;

                case _MenuItemType.StaticQuery:
                case _MenuItemType.StaticReport:
                case _MenuItemType.StaticCube:
                    if (zalviroMenuItem.ItemType == _MenuItemType.StaticQuery)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuStaticQueryItemData");
                    }
                    else if (zalviroMenuItem.ItemType == _MenuItemType.StaticReport)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuStaticReportItemData");
                    }
                    else if (zalviroMenuItem.ItemType == _MenuItemType.StaticCube)
                    {
                        itemNode.SetAttribute("classname", "xmlCOneMenuStaticCubeItemData");
                    }

                    childNode = doc.CreateElement("filename");
                    childNode.InnerText = zalviroMenuItem.Filename;
                    itemNode.AppendChild(childNode);
                    break;

                case _MenuItemType.LinkFile:
                    itemNode.SetAttribute("classname", "xmlCOneMenuFileLinkItemData");

                    // LinkFile items keep their path in Filename, but it is written under
                    // "filepath", which is the element GetNewMenuItem reads for this type.
                    childNode = doc.CreateElement("filepath");
                    childNode.InnerText = zalviroMenuItem.Filename;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("mimetype");
                    childNode.InnerText = zalviroMenuItem.MimeType;
                    itemNode.AppendChild(childNode);
                    break;

                case _MenuItemType.URL:
                    itemNode.SetAttribute("classname", "xmlCOneMenuURLItemData");

                    childNode = doc.CreateElement("url");
                    childNode.InnerText = zalviroMenuItem.Url;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("target");
                    childNode.InnerText = zalviroMenuItem.Target;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bssdlink");
                    childNode.InnerText = zalviroMenuItem.bSSDLink ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("ssdlinkkey");
                    childNode.InnerText = zalviroMenuItem.SSDLinkKey;
                    itemNode.AppendChild(childNode);
                    break;

                case _MenuItemType.SharedFolder:
                    itemNode.SetAttribute("classname", "xmlCOneMenuSharedFolderItemData");

                    childNode = doc.CreateElement("physicalpath");
                    childNode.InnerText = zalviroMenuItem.PhysicalPath;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bdisplaysubfolders");
                    childNode.InnerText = zalviroMenuItem.bDisplaySubFolders ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("showfilesmask");
                    childNode.InnerText = zalviroMenuItem.ShowFilesMask;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("hidefilesmask");
                    childNode.InnerText = zalviroMenuItem.HideFilesMask;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bhideextension");
                    childNode.InnerText = zalviroMenuItem.bHideExtension ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bmaskemptydirs");
                    childNode.InnerText = zalviroMenuItem.bHideEmptyFolders ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bshowvisionprojectassubdirectory");
                    childNode.InnerText = zalviroMenuItem.bShowBuilderProjectAsFolder ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bshowvisionitemtypeassubdirectory");
                    childNode.InnerText = zalviroMenuItem.bShowBuilderItemTypeAsFolder ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bshowfolderascalendar");
                    childNode.InnerText = zalviroMenuItem.bShowFolderAsCalendar ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("dailyfilepattern");
                    childNode.InnerText = zalviroMenuItem.DailyFilePattern;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("monthlyfilepattern");
                    childNode.InnerText = zalviroMenuItem.MonthlyFilePattern;
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("yearlyfilepattern");
                    childNode.InnerText = zalviroMenuItem.YearlyFilePattern;
                    itemNode.AppendChild(childNode);
                    break;

                case _MenuItemType.WebVision:
                    itemNode.SetAttribute("classname", "xmlCOneMenuDataSelectVisionItemData");

                    XmlElement configNode = doc.CreateElement("configaliases");
                    itemNode.AppendChild(configNode);
                    int i = 0;
                    // Aliases become children named _0, _1, and so on, because each element name
                    // needs a unique index. The reader ignores these names and keeps only the
                    // document order.
                    foreach (string strAlias in zalviroMenuItem.ConfigAliases)
                    {
                        XmlElement configaliasNode = doc.CreateElement("_" + i.ToString());
                        configaliasNode.InnerText = strAlias;
                        configNode.AppendChild(configaliasNode);
                        i++;
                    }

                    childNode = doc.CreateElement("ballowallsecureddatasources");
                    childNode.InnerText = zalviroMenuItem.bAllConfigAlias ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bhidelocaldatasources");
                    childNode.InnerText = zalviroMenuItem.bHideLocalDataSources ? "1" : "0";
                    itemNode.AppendChild(childNode);
                    break;
            }

            // Only folders write a right/data container. Children are named _0, _1 and so on, and
            // each is written by calling this method again, so a folder's subtree is saved in list
            // order.
            if (zalviroMenuItem.ItemType == _MenuItemType.Folder)
            {
                XmlElement rightSideNode = doc.CreateElement("right");
                rightSideNode.SetAttribute("classname", "xmlArrayOfCOneMenuItemData");
                itemNode.AppendChild(rightSideNode);

                XmlElement structureInnerNode = doc.CreateElement("data");
                rightSideNode.AppendChild(structureInnerNode);

                int i = 0;
                foreach (ZalviRoMenuItem name in zalviroMenuItem.subItems)
                {
                    XmlElement subnode = CreateZalviRoMenuItemNode(name, doc, "_" + i.ToString());
                    structureInnerNode.AppendChild(subnode);
                    i++;
                }
            }

            if (zalviroMenuItem.ItemType == _MenuItemType.SharedFolder || zalviroMenuItem.ItemType == _MenuItemType.Query || zalviroMenuItem.ItemType == _MenuItemType.Report || zalviroMenuItem.ItemType == _MenuItemType.Cube)
            {
                childNode = doc.CreateElement("bpdf");
                childNode.InnerText = zalviroMenuItem.bPDF ? "1" : "0";
                itemNode.AppendChild(childNode);

                childNode = doc.CreateElement("bhtml");
                childNode.InnerText = zalviroMenuItem.bHTML ? "1" : "0";
                itemNode.AppendChild(childNode);

                // The Excel 2007 pivot, Roambi and OWC flags are written only for shared folders
                // and cubes.
                if (zalviroMenuItem.ItemType == _MenuItemType.SharedFolder || zalviroMenuItem.ItemType == _MenuItemType.Cube)
                {
                    childNode = doc.CreateElement("bexcel2007pt");
                    childNode.InnerText = zalviroMenuItem.bExcel2007PT ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bexcelroambi");
                    childNode.InnerText = zalviroMenuItem.bExcelRoambi ? "1" : "0";
                    itemNode.AppendChild(childNode);

                    childNode = doc.CreateElement("bowc");
                    childNode.InnerText = zalviroMenuItem.bOWC ? "1" : "0";
                    itemNode.AppendChild(childNode);
                }

                XmlElement structureOutputNode = doc.CreateElement("output");
                structureOutputNode.SetAttribute("classname", "xmlMapStringOnCVisionOutputDatas");
                itemNode.AppendChild(structureOutputNode);

                XmlElement structureInnerOutputNode = doc.CreateElement("data");
                structureOutputNode.AppendChild(structureInnerOutputNode);

                int i = 0;
                // Captures the text inside a leading pair of brackets. For example, "[sales.xls]
                // extra" gives the group "sales.xls". The capture must hold at least one
                // character, so "[]" does not match.
                Regex myRegex = new Regex(@"^\[([^\]]+)\].*$", RegexOptions.Compiled);


                foreach (ZalviRoOutputFormat outputFormat in zalviroMenuItem.OutputFormats)
                {
                    XmlElement subnode = doc.CreateElement("_" + i.ToString());
                    subnode.SetAttribute("classname", "xmlCVisionOutputDatas");
                    subnode.SetAttribute("key", outputFormat.OutFormat);
                    structureInnerOutputNode.AppendChild(subnode);

                    string initialFile = string.Empty;
                    string templateFile = outputFormat.TemplateFile;

                    // On a match, the captured name becomes initialfile and is replaced by %1 in
                    // the format, so "[sales.xls]" is stored as initialfile "sales.xls" and format
                    // "[%1]". Replace substitutes every occurrence of the captured name, not only
                    // the one inside the brackets.
                    Match match = myRegex.Match(templateFile);

                    if (match.Success)
                    {
                        initialFile = match.Groups[1].Value;
                        templateFile = templateFile.Replace(initialFile, "%1");
                    }
                    else
                    {
                        // An empty bracket pair is stored as "[%1]" with an empty initialfile. Any
                        // other template that does not match is stored unchanged with an empty
                        // initialfile, and on reload putting "" in place of %1 leaves it the same.
                        if (templateFile == "[]" && initialFile == "")
                        {
                            templateFile = "[%1]";
                        }
                    }

                    XmlElement outputchildNode = doc.CreateElement("initialfile");
                    outputchildNode.InnerText = initialFile;
                    subnode.AppendChild(outputchildNode);

                    outputchildNode = doc.CreateElement("filenameoutformat");
                    outputchildNode.InnerText = templateFile;
                    subnode.AppendChild(outputchildNode);

                    outputchildNode = doc.CreateElement("topic");
                    outputchildNode.InnerText = outputFormat.Topic;
                    subnode.AppendChild(outputchildNode);

                    i++;
                }
            }

            childNode = doc.CreateElement("customico");
            // A null icon is written as an empty element, so the reader always finds a customico
            // node and its empty text skips the icon-migration copy.
            childNode.InnerText = zalviroMenuItem.customIco == null ? "" : zalviroMenuItem.customIco;
            itemNode.AppendChild(childNode);


            return itemNode;
        }

        /// <summary>
        /// Saves a ZalviRoMenu to a menu file. It builds the XML document, writes it to a temporary
        /// file, and has MenuXMLToWMUFile convert that into the target path. The temporary file is
        /// removed once the conversion reports success.
        /// </summary>
        public void SaveWebMenu(ZalviRoMenu zalviroMenu, string filepath)
        {
            try
            {
                // The wrapper library is loaded before the conversion call, as
                // ExportWebMenuToXMLFile does before exporting.
                loadWebMenuWrapperDllFile();

                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                // XmlDocument.Save with a file path uses the encoding named in the declaration, so
                // the temporary file is written as UTF-16.
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-16", null);
                xmlDoc.AppendChild(xmldecl);


                XmlElement docNode = xmlDoc.CreateElement("document");
                xmlDoc.AppendChild(docNode);

                XmlElement childNode = xmlDoc.CreateElement("nextid");
                // The counter is written first under /document, where LoadWebMenu reads it back
                // into NextItemID.
                childNode.InnerText = zalviroMenu.NextItemID.ToString();
                docNode.AppendChild(childNode);

                XmlElement rootNode = CreateZalviRoMenuItemNode(zalviroMenu.RootItem, xmlDoc, "root");
                docNode.AppendChild(rootNode);

                string tempXMLFile = Path.Combine(new Settings().GetProperty("zalviro.webportal.tempfolder"), Path.GetRandomFileName());

                xmlDoc.Save(tempXMLFile);

                // Environment variables in the target path are expanded here. A non-null return is
                // an error message and is raised as an exception, which the catch below wraps.
                string ret = MenuXMLToWMUFile(tempXMLFile, System.Environment.ExpandEnvironmentVariables(filepath));
                if (ret != null)
                {
                    throw new Exception(ret);
                }

                DeleteFile(tempXMLFile);
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
    }
}
