/*
 * Switches a "dvweb" web application on the local IIS to one of four authentication modes and
 * rewrites its web.config to match. Main checks the arguments "[/v] <sqlserver> w|f|c|b" and reads
 * the IIS major version from the registry. On IIS 7 and later it edits applicationHost sections
 * through ServerManager; on older versions it edits metabase properties through DirectoryEntry.
 * Both paths find the application's physical folder and pass it to UpdateWebConfig, which sets
 * authentication, authorization, the custom authentication section, its modules and two connection
 * strings, then writes the file in place. Main returns 0 on success and -1 on bad usage, missing
 * IIS or dvweb, or any exception.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;

using System.Xml;

using Microsoft.Web.Administration;
using Microsoft.Win32;

namespace DVWEBSiteConfig
{
    class Program
    {
        /// <summary>
        /// Bit flags for the IIS 6 metabase AuthFlags and DirBrowseFlags properties. Mode w
        /// combines the first two flags, which stores 0x5.
        /// </summary>
        const int MD_AUTH_NT = 0x00000004;
        const int MD_AUTH_ANONYMOUS = 0x00000001;
        const int MD_DIRBROW_LOADDEFAULT = 0x40000000;

        /// <summary>
        /// Arguments are positional. With two arguments, args[0] is the SQL instance and args[1]
        /// the mode. With three, args[0] must be exactly "/v" and both indexes move up by one, so
        /// "/v DB01 f" gives instance "DB01" and mode "f".
        /// </summary>
        static int Main(string[] args)
        {
            bool verbose = false;
            string SQLInstance = null;
            string mode = null;

            int argIdx = 0;
            int modeIdx = 1;

            try
            {
                if (args.Length != 2 && args.Length != 3)
                {
                    ErrorUsage();
                    return -1;
                }

                if (args.Length == 3)
                {
                    if (args[0] != "/v")
                    {
                        ErrorUsage();
                        return -1;
                    }
                    else
                    {
                        verbose = true;
                        argIdx++;
                        modeIdx++;
                    }
                }

                SQLInstance = args[argIdx];
                mode = args[modeIdx];

                // The mode check is case-sensitive, so "W" is rejected and the usage text is
                // printed.
                if (mode != "w" && mode != "f" && mode != "c" && mode != "b")
                {
                    ErrorUsage();
                    return -1;
                }

                // In verbose mode the tool waits for a key before making any change, and again
                // before it exits on both the success and error paths.
                if (verbose)
                {
                    Console.WriteLine("Press any key to continue...");
                    Console.ReadKey();
                }

                // these extensions are handled by the ASP.NET app
                NameValueCollection extensions = new NameValueCollection();
                // Every value starts out empty. On the IIS 6 path it is replaced with the index of
                // an existing ScriptMaps entry for that extension, and a value that is still empty
                // later means a new entry is appended. The IIS 7 path does not use this list.
                extensions.Add(".dvdoc_", string.Empty);
                extensions.Add(".pdf", string.Empty);
                extensions.Add(".rtf", string.Empty);
                extensions.Add(".doc", string.Empty);
                extensions.Add(".docx", string.Empty);
                extensions.Add(".xls", string.Empty);
                extensions.Add(".xlsx", string.Empty);
                extensions.Add(".xlsm", string.Empty);
                extensions.Add(".exe", string.Empty);
                extensions.Add(".cub", string.Empty);
                extensions.Add(".atom", string.Empty);
                extensions.Add(".atomsvc", string.Empty);
                extensions.Add(".vvv", string.Empty);

                // A missing InetStp key is treated as IIS not being installed, and the tool
                // returns -1 before it changes anything.
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");

                if (key == null)
                {
                    if (verbose)
                        Console.WriteLine("IIS is not installed.");

                    return -1;
                }
                // The cast expects an integer value. If MajorVersion is missing or has another
                // type, the cast throws and the outer catch returns -1.
                int IISVersion = (int)key.GetValue("MajorVersion");

                if (verbose)
                    Console.WriteLine("IISVersion = " + IISVersion.ToString());

                key.Close();

                // Version 7 and later use the Microsoft.Web.Administration configuration API;
                // lower versions use the metabase path below.
                if (IISVersion >= 7)
                {
                    // IIS 7.0
                    ServerManager iisManager = new ServerManager();

                    // Sections are taken from applicationHost.config with the location path
                    // "site/dvweb", so these settings are stored there and not in the
                    // application's own web.config.
                    Configuration appHostConfig = iisManager.GetApplicationHostConfiguration();

                    // Getting configuration for all site
                    foreach (Site site in iisManager.Sites)
                    {
                        if (verbose)
                            Console.WriteLine("Site: " + site.Name);

                        try
                        {
                            // Only a site that has a "/dvweb" application is configured; every
                            // other site is skipped.
                            Configuration webConfig = iisManager.GetWebConfiguration(site.Name, "dvweb");

                            if (webConfig == null || site.Applications["/dvweb"] == null)
                            {
                                continue;
                            }

                            string sectionPath = site.Name + @"/dvweb";

                            // Anonymous authentication is enabled in every mode. Windows
                            // authentication is turned on only in mode w and off in all other
                            // modes.
                            ConfigurationSection anonymousAuthenticationSection = appHostConfig.GetSection(@"system.webServer/security/authentication/anonymousAuthentication", sectionPath);

                            if (anonymousAuthenticationSection != null)
                            {
                                if (verbose)
                                    Console.WriteLine("section " + anonymousAuthenticationSection.SectionPath);
                                anonymousAuthenticationSection.SetAttributeValue("enabled", "true");
                            }

                            ConfigurationSection windowsAuthenticationSection = appHostConfig.GetSection(@"system.webServer/security/authentication/windowsAuthentication", sectionPath);

                            if (windowsAuthenticationSection != null)
                            {
                                if (verbose)
                                    Console.WriteLine("section " + windowsAuthenticationSection.SectionPath);

                                if (mode == "w")
                                    windowsAuthenticationSection.SetAttributeValue("enabled", "true");
                                else
                                    windowsAuthenticationSection.SetAttributeValue("enabled", "false");
                            }

                            // The default-document list at this location is cleared and left with
                            // one Default.aspx entry. Any other default documents set at this
                            // level are removed.
                            ConfigurationSection defaultDocumentSection = appHostConfig.GetSection(@"system.webServer/defaultDocument", sectionPath);

                            if (defaultDocumentSection != null)
                            {
                                if (verbose)
                                    Console.WriteLine("section " + defaultDocumentSection.SectionPath);

                                defaultDocumentSection.SetAttributeValue("enabled", "true");

                                // Access to configuration element collections
                                ConfigurationElement filesElement = defaultDocumentSection.ChildElements["files"];
                                filesElement.GetCollection().Clear();
                                ConfigurationElement file = filesElement.GetCollection().CreateElement("add");
                                file.SetAttributeValue("value", "Default.aspx");
                                filesElement.GetCollection().Add(file);
                            }

                            if (verbose)
                                Console.WriteLine("UpdateWebConfig...");

                            Application app = site.Applications["/dvweb"];
                            // The first virtual directory of "/dvweb" gives the physical folder
                            // that holds web.config. Sites without the application were skipped above.
                            UpdateWebConfig(verbose, app.VirtualDirectories[0].PhysicalPath, mode, SQLInstance);

                            // The loop stops after the first site that has /dvweb, so only that
                            // one site is configured.
                            break;
                        }
                        catch (Exception ex)
                        {
                            // The inner message is added only to the verbose output. The exception
                            // is rethrown unchanged, so the outer catch returns -1 and
                            // CommitChanges is never reached.
                            string message = ex.Message;
                            if (ex.InnerException != null)
                            {
                                message += " - InnerException: ";
                                message += ex.InnerException.Message;
                            }
                            if (verbose)
                                Console.WriteLine("exception: " + message);
                            throw;
                        }
                    }

                    // Section changes are saved only here, after the loop. If no site has /dvweb,
                    // nothing changes, and Main still returns 0.
                    iisManager.CommitChanges();
                }
                else
                {
                    // IIS 6.0
                    string DVWEBID = FindDVWEBID(verbose);

                    if (DVWEBID == null)
                    {
                        if (verbose)
                            Console.WriteLine("Cannot find dvweb in IIS metabase.");

                        return -1;
                    }

                    string path = "IIS://localhost/W3svc/" + DVWEBID + "/Root/dvweb";

                    if (verbose)
                        Console.WriteLine("Looking for " + path);

                    DirectoryEntry dirEntry = new DirectoryEntry(path);

                    if (dirEntry == null)
                    {
                        if (verbose)
                            Console.WriteLine("Cannot access to IIS metabase.");

                        return -1;
                    }

                    // Each property that is present on the node is handled by its name. Properties
                    // missing from the node are not created, and the steps run in the order the
                    // metabase lists the property names.
                    foreach (string name in dirEntry.Properties.PropertyNames)
                    {
                        if (verbose)
                            Console.WriteLine("PropertyName = " + name);

                        if (name == "AuthFlags")
                        {
                            // Mode w stores the NT and anonymous flags together. Every other mode
                            // stores anonymous only. In both cases any earlier flag value is
                            // replaced.
                            if (mode == "w")
                                dirEntry.Properties[name][0] = MD_AUTH_NT | MD_AUTH_ANONYMOUS;
                            else
                                dirEntry.Properties[name][0] = MD_AUTH_ANONYMOUS;
                        }
                        else if (name == "Path")
                        {
                            if (verbose)
                                Console.WriteLine("UpdateWebConfig...");

                            // Path holds the physical folder of web.config. The file is rewritten
                            // at once, before the metabase changes are committed.
                            UpdateWebConfig(verbose, (string)dirEntry.Properties[name][0], mode, SQLInstance);
                        }
                        else if (name == "DirBrowseFlags")
                        {
                            // The bitwise OR keeps the existing browse flags and adds
                            // load-default.
                            dirEntry.Properties[name][0] = (int)dirEntry.Properties[name][0] | MD_DIRBROW_LOADDEFAULT;
                        }
                        else if (name == "EnableDefaultDoc")
                        {
                            dirEntry.Properties[name][0] = true;
                        }
                        else if (name == "DefaultDoc")
                        {
                            dirEntry.Properties[name].Clear();
                            dirEntry.Properties[name].Add("Default.aspx");
                        }
                        else if (name == "ScriptMaps")
                        {
                            // Each ScriptMaps entry is a comma-separated string: the first field
                            // is the extension and the second is the handler. This pass finds the
                            // .aspx handler and, for each listed extension that already has an
                            // entry, records that entry's index. For example, if entry 3 starts
                            // with ".pdf", extensions[".pdf"] becomes "3".
                            string aspMapping = null;
                            for (int propVal = 0; propVal < dirEntry.Properties[name].Count; propVal++)
                            {
                                string mapping = (string)dirEntry.Properties[name][propVal];
                                string[] values = mapping.Split(new char[] { ',' });
                                if (values[0] == ".aspx")
                                {
                                    aspMapping = values[1];
                                }
                                else
                                {
                                    // The indexer returns null for extensions that are not in the
                                    // list, so their mappings are left unchanged.
                                    if (extensions[values[0]] != null)
                                        extensions[values[0]] = propVal.ToString();
                                }
                            }

                            if (aspMapping == null)
                            {
                                if (verbose)
                                    Console.WriteLine("Cannot find .aspx in ScriptMaps.");

                                // Returning here skips CommitChanges, so no metabase change is
                                // saved. However, web.config may already have been rewritten if
                                // Path was processed earlier.
                                return -1; // .aspx not found in ScriptMaps!!!
                            }

                            // Enumerating a NameValueCollection yields its keys. Each extension is
                            // mapped to the .aspx handler with ",1" appended, so with handler H,
                            // ".pdf" becomes ".pdf,H,1". An entry at a recorded index is
                            // overwritten in place; other extensions get a new entry appended.
                            foreach (string ext in extensions)
                            {
                                string shm = ext + "," + aspMapping + ",1";
                                if (extensions[ext] == string.Empty)
                                    dirEntry.Properties[name].Add(shm);
                                else
                                    dirEntry.Properties[name][int.Parse(extensions[ext])] = shm;
                            }
                            // The loop goes on after ScriptMaps, so properties listed after it,
                            // such as AuthFlags, Path or DefaultDoc, are still processed.
                            continue;
                        }
                    }

                    // Metabase changes are saved only here, after every property name has been
                    // processed.
                    dirEntry.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                if (verbose)
                    Console.WriteLine("ERROR: " + ex.Message);
                if (verbose)
                {
                    Console.WriteLine("Press any key to continue...");
                    Console.ReadKey();
                }
                return -1;
            }

            if (verbose)
                Console.WriteLine("*** OK ***");

            if (verbose)
            {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
            }

            return 0;
        }

        /// <summary>
        /// Walks W3svc three levels deep and matches ROOT and DVWEB without regard to case. It
        /// returns the name of the first site node whose ROOT has a DVWEB child, or null if no node
        /// matches.
        /// </summary>
        private static string FindDVWEBID(bool verbose)
        {
            string path = "IIS://localhost/W3svc";

            if (verbose)
                Console.WriteLine("Looking for " + path);

            DirectoryEntry dirEntry = new DirectoryEntry(path);

            if (dirEntry == null)
            {
                if (verbose)
                    Console.WriteLine("Cannot access to IIS path " + path);

                return null;
            }

            foreach (DirectoryEntry chld1 in dirEntry.Children)
            {
                string chldName1 = chld1.Name;

                foreach (DirectoryEntry chld2 in chld1.Children)
                {
                    if (chld2.Name.ToUpper() == "ROOT")
                    {
                        foreach (DirectoryEntry chld3 in chld2.Children)
                        {
                            if (chld3.Name.ToUpper() == "DVWEB")
                            {
                                return chldName1;
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Prints the usage text, headed by the file name of the running executable.
        /// </summary>
        private static void ErrorUsage()
        {
            Console.WriteLine("Usage:");
            string filename = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            Console.WriteLine("{0} [/v] <sqlserver> w|f|c|b", filename);
            Console.WriteLine("Where /v is optional for verbose mode.");
            Console.WriteLine("w for for Windows Authentication");
            Console.WriteLine("f for Forms Authentication");
            Console.WriteLine("c for Custom ZalviRo Digest Authentication");
            Console.WriteLine("b for Custom ZalviRo Basic Authentication");
            Console.WriteLine("(Note: this is an internal tool. The Fabrikam Configuration Wizard");
            Console.WriteLine("should be used in order to change the Web Portal Authentication Mode.)");
        }

        /// <summary>
        /// path is the folder that holds web.config. The file's attributes are saved and set to
        /// Normal so that a read-only file can be opened for writing, then restored at the end. The
        /// file is opened once for ReadWrite and overwritten through the same stream. A missing
        /// file or a missing expected element throws, and Main returns -1.
        /// </summary>
        private static void UpdateWebConfig(bool verbose, string path, string mode, string SQLInstance)
        {
            string webConfigPath = Path.Combine(path, "web.config");
            FileAttributes webConfigAttributes = File.GetAttributes(webConfigPath);
            File.SetAttributes(webConfigPath, FileAttributes.Normal);
            FileStream webConfigFile = new FileStream(webConfigPath, FileMode.Open, FileAccess.ReadWrite);
            XmlDocument webConfigDocument = new XmlDocument();
            webConfigDocument.PreserveWhitespace = true;
            webConfigDocument.Load(webConfigFile);

            // descendant::authentication selects the first authentication element anywhere in the
            // document. The code requires that element and its mode attribute to exist.
            XmlNode authenticationNode = webConfigDocument.SelectSingleNode("descendant::authentication");
            if (mode == "w")
            {
                // Mode w gives Windows and modes c and b give None. Only f reaches Forms, because
                // Main rejects every other mode.
                authenticationNode.Attributes["mode"].Value = "Windows";
            }
            else if (mode == "c" || mode == "b")
            {
                authenticationNode.Attributes["mode"].Value = "None";
            }
            else
            {
                authenticationNode.Attributes["mode"].Value = "Forms";
            }

            // WebQuery.ashx
            addOrRemoveAllowEveryone(mode, webConfigDocument, "descendant::location[@path='WebQuery.ashx']/system.web");

            // Redirect rules
            addOrRemoveAllowEveryone(mode, webConfigDocument, "descendant::location[@path='r']/system.web");

            // Add ZalviRo Digest or Basic Authentication settings
            XmlNode configurationNode = webConfigDocument.SelectSingleNode("configuration");
            XmlNode customAuthenticationNode = configurationNode.SelectSingleNode("ZalviRoAuthentication");
            // A new section gets all its defaults, with digest off only in mode b. An existing section only has
            // enabled and digest changed, so other settings edited by hand survive.
            if (customAuthenticationNode == null)
            {
                if (verbose)
                    Console.WriteLine("Creating configuration/ZalviRoAuthentication.");

                // The element has no namespace and is appended as the last child of configuration.
                customAuthenticationNode = webConfigDocument.CreateNode(XmlNodeType.Element, "ZalviRoAuthentication", string.Empty);
                configurationNode.AppendChild(customAuthenticationNode);

                if (mode == "c" || mode == "b")
                {
                    addAttribute(webConfigDocument, customAuthenticationNode, "enabled", "true");
                }
                else
                {
                    addAttribute(webConfigDocument, customAuthenticationNode, "enabled", "false");
                }
                // digest is true for modes c, w and f, and false only for mode b.
                addAttribute(webConfigDocument, customAuthenticationNode, "digest", mode == "b" ? "false" : "true");
                addAttribute(webConfigDocument, customAuthenticationNode, "IDigestAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate");
                addAttribute(webConfigDocument, customAuthenticationNode, "IBasicAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate");
                addAttribute(webConfigDocument, customAuthenticationNode, "timeout", "0");
                addAttribute(webConfigDocument, customAuthenticationNode, "realm", "ZalviRo Authentication");
                addAttribute(webConfigDocument, customAuthenticationNode, "requireSSL", "false");
            }
            else
            {
                if (verbose)
                    Console.WriteLine("updating configuration/ZalviRoAuthentication/@enabled");
                // In an existing section, modes w and f change only enabled to false and keep the
                // current digest value.
                if (mode == "c" || mode == "b")
                {
                    if (mode == "b")
                        addAttribute(true, webConfigDocument, customAuthenticationNode, "digest", "false");
                    else
                        addAttribute(true, webConfigDocument, customAuthenticationNode, "digest", "true");
                    addAttribute(true, webConfigDocument, customAuthenticationNode, "enabled", "true");
                }
                else
                {
                    addAttribute(true, webConfigDocument, customAuthenticationNode, "enabled", "false");
                }
            }

            // For modes c and b, the section declaration and module registrations are added only
            // when they are missing, and other modes never remove them. The code requires
            // configSections, system.web/httpModules and system.webServer/modules to exist.
            if (mode == "c" || mode == "b")
            {
                XmlNode configSectionsNode = configurationNode.SelectSingleNode("configSections");
                // The variable is reused for this lookup. A match means the section is already
                // declared.
                customAuthenticationNode = configSectionsNode.SelectSingleNode("section[@name=\"ZalviRoAuthentication\"]");

                if (customAuthenticationNode == null)
                {
                    if (verbose)
                        Console.WriteLine("Creating configSections/section[@name=\"ZalviRoAuthentication]\".");

                    XmlNode sectionNode = webConfigDocument.CreateNode(XmlNodeType.Element, "section", string.Empty);
                    configSectionsNode.AppendChild(sectionNode);

                    addAttribute(webConfigDocument, sectionNode, "name", "ZalviRoAuthentication");
                    addAttribute(webConfigDocument, sectionNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthenticationSection");
                }

                // The module is registered twice: under system.web/httpModules for the classic
                // pipeline and under system.webServer/modules for the integrated pipeline.
                XmlNode systemWebNode = configurationNode.SelectSingleNode("system.web/httpModules");
                customAuthenticationNode = systemWebNode.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");

                if (customAuthenticationNode == null)
                {
                    if (verbose)
                        Console.WriteLine("Creating system.web/httpModules/add[@name=\"ZalviRoAuthentication\"].");

                    XmlNode httpModuleNode = webConfigDocument.CreateNode(XmlNodeType.Element, "add", string.Empty);
                    systemWebNode.AppendChild(httpModuleNode);

                    addAttribute(webConfigDocument, httpModuleNode, "name", "ZalviRoAuthentication");
                    addAttribute(webConfigDocument, httpModuleNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }

                XmlNode systemWebServerNode = configurationNode.SelectSingleNode("system.webServer/modules");
                customAuthenticationNode = systemWebServerNode.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");

                if (customAuthenticationNode == null)
                {
                    if (verbose)
                        Console.WriteLine("Creating system.webServer/modules/add[@name=\"ZalviRoAuthentication\"].");

                    XmlNode moduleNode = webConfigDocument.CreateNode(XmlNodeType.Element, "add", string.Empty);
                    systemWebServerNode.AppendChild(moduleNode);

                    addAttribute(webConfigDocument, moduleNode, "name", "ZalviRoAuthentication");
                    addAttribute(webConfigDocument, moduleNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }
            }

            XmlNode unusedNode = configurationNode.SelectSingleNode("configSections"); // needed in XSL

            // Post-process Windows Authentication settings
            XmlNode postWindowsAuthenticationNode = configurationNode.SelectSingleNode("PostWindowsAuthentication");
            if (postWindowsAuthenticationNode == null)
            {
                // This warning prints even without /v, and the missing element is not created.
                Console.WriteLine("WARNING: configuration/PostWindowsAuthentication does not exist");
            }
            else
            {
                if (verbose)
                    Console.WriteLine("updating configuration/PostWindowsAuthentication/@enabled");
                if (mode == "w")
                {
                    // PostWindowsAuthentication is enabled only in mode w.
                    addAttribute(true, webConfigDocument, postWindowsAuthenticationNode, "enabled", "true");
                }
                else
                {
                    addAttribute(true, webConfigDocument, postWindowsAuthenticationNode, "enabled", "false");
                }
            }

            // want Trusted Connection=Yes for DataSetReport connection string
            string defaultConnectionString = string.Format("Server={0}; Database=DataSetReport; Trusted_Connection=Yes;", SQLInstance);
            // AspNetSqlProvider should use Integrated Securty=SSPI
            string sqlProviderConnectionString = string.Format("Data Source={0}; Integrated Security=SSPI; Initial Catalog=aspnetdb", SQLInstance);

            // Each connection string is replaced only when its entry exists and differs from the
            // string built from SQLInstance. For example, instance DB01 gives "Server=DB01;
            // Database=DataSetReport; Trusted_Connection=Yes;". Other connection entries are left
            // as they are.
            XmlNode dataSetDatabase = configurationNode.SelectSingleNode("connectionStrings/add[@name='DataSetReport']");
            if (dataSetDatabase != null && dataSetDatabase.Attributes["connectionString"].Value != defaultConnectionString)
            {
                dataSetDatabase.Attributes["connectionString"].Value = defaultConnectionString;
            }

            XmlNode localSQLProvider = configurationNode.SelectSingleNode("connectionStrings/add[@name='LocalSqlServer']");
            if (localSQLProvider != null && localSQLProvider.Attributes["connectionString"].Value != sqlProviderConnectionString)
            {
                localSQLProvider.Attributes["connectionString"].Value = sqlProviderConnectionString;
            }

            // The stream is rewound, the document saved, and the file truncated at the current
            // position, so a shorter document leaves no trailing bytes of the old content.
            webConfigFile.Seek(0, SeekOrigin.Begin);
            webConfigDocument.Save(webConfigFile);
            webConfigFile.SetLength(webConfigFile.Seek(0, SeekOrigin.Current));
            webConfigFile.Close();
            // Puts back the attributes read at the start, such as read-only.
            File.SetAttributes(webConfigPath, webConfigAttributes);
        }

        /// <summary>
        /// Creates a new attribute and adds it first when insert is true, otherwise last.
        /// XmlAttributeCollection removes any existing attribute with the same name, so this also
        /// updates an existing value. The new attribute is returned.
        /// </summary>
        private static XmlAttribute addAttribute(bool insert, XmlDocument cfgDoc, XmlNode node, string name, string value)
        {
            XmlAttribute attr = cfgDoc.CreateAttribute(name);
            if (insert)
                node.Attributes.Prepend(attr);
            else
                node.Attributes.Append(attr);
            attr.Value = value;
            return attr;
        }

        private static XmlAttribute addAttribute(XmlDocument cfgDoc, XmlNode node, string name, string value)
        {
            return addAttribute(false, cfgDoc, node, name, value);
        }

        private static XmlAttribute insertAttribute(XmlDocument cfgDoc, XmlNode node, string name, string value)
        {
            return addAttribute(true, cfgDoc, node, name, value);
        }

        /// <summary>
        /// Everyone is allowed only in mode f, Forms authentication.
        /// </summary>
        private static void addOrRemoveAllowEveryone(string mode, XmlDocument cfgDoc, string xPath)
        {
            addOrRemoveAllowEveryone(mode == "f", cfgDoc, xPath);
        }

        /// <summary>
        /// The node at xPath must exist. When allowing, an authorization element holding allow
        /// users="*" is added only if there is none; an existing one is left as it is. When not
        /// allowing, any existing authorization element is removed, whatever rules it holds.
        /// </summary>
        private static void addOrRemoveAllowEveryone(bool allowEveryone, XmlDocument cfgDoc, string xPath)
        {
            XmlNode systemWebNode = cfgDoc.SelectSingleNode(xPath);

            XmlNode authorization = systemWebNode.SelectSingleNode("authorization");
            if (authorization == null)
            {
                if (allowEveryone)
                {
                    authorization = cfgDoc.CreateNode(XmlNodeType.Element, "authorization", string.Empty);

                    XmlNode allow = cfgDoc.CreateNode(XmlNodeType.Element, "allow", string.Empty);
                    XmlAttribute users = cfgDoc.CreateAttribute("users");
                    users.Value = "*";
                    allow.Attributes.Append(users);

                    authorization.AppendChild(allow);

                    systemWebNode.AppendChild(authorization);
                }
            }
            else if (!allowEveryone)
            {
                systemWebNode.RemoveChild(authorization);
            }
        }

    }
}
