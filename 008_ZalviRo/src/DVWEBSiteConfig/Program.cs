/*
 * Switches the IIS web application named dvweb between Windows, forms, two custom and OpenID
 * Connect authentication modes, and points its connection strings at the SQL Server instance given
 * on the command line. Main validates the arguments and reads the IIS major version from the
 * registry. For version 7 or later it edits applicationHost sections through ServerManager and
 * commits them after the site loop. For older versions it locates the site through FindDVWEBID and
 * edits the virtual directory's metabase properties through DirectoryEntry. Either path passes the
 * application's physical directory to UpdateWebConfig, which rewrites web.config in place using
 * the XML helpers below, and Main returns 0 on success or -1 on any usage error or failure.
 */
using System;
using System.DirectoryServices;
using System.Text;
using Microsoft.Web.Administration;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using ZalviRo.Core;

namespace DVWEBSiteConfig
{
    class Program
    {
        /// <summary>
        /// Metabase AuthFlags bit for integrated Windows authentication; it is OR-ed with the
        /// anonymous bit only in mode w, giving 4 | 1 = 5.
        /// </summary>
        static int MD_AUTH_NT = 0x00000004;
        /// <summary>
        /// Anonymous-access AuthFlags bit; every mode sets it, and every mode except w sets it
        /// alone.
        /// </summary>
        static int MD_AUTH_ANONYMOUS = 0x00000001;
        /// <summary>
        /// DirBrowseFlags bit that makes the default document load; it is OR-ed into the existing
        /// value so the other browse bits are kept.
        /// </summary>
        static int MD_DIRBROW_LOADDEFAULT = 0x40000000;


        /// <summary>
        /// See ErrorUsage for description of command-line arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int Main(string[] args)
        {
            // Logs the raw command line to the debugger output before any validation, so rejected
            // invocations also leave a trace.
            ZalviRo.Core.Win32.Kernel.OutputDebugString(@"DVWEBSiteConfig " + string.Join(" ", args) + "\n");

            bool verbose = false;
            // Index of the SQL instance argument; it becomes 1 when the optional /v switch
            // occupies position 0.
            int nextArg = 0;

            string sqlInstance = null;
            string mode = null;

            try
            {
                // The accepted shapes are "<sql> <mode>" and "/v <sql> <mode>"; any other count
                // prints usage and returns -1 without touching IIS.
                if (args.Length != 2 && args.Length != 3 )
                {
                    ErrorUsage();
                    return -1;
                }
                // With three arguments the first must be exactly "/v", compared case-sensitively;
                // for example "/v SRV w" sets verbose, moves nextArg to 1 and yields sqlInstance
                // "SRV" and mode "w".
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
                        nextArg++;
                    }
                }
                sqlInstance = args[nextArg];

                mode = args[nextArg + 1];
                // The mode comparison is case-sensitive, so "W" or "OIDC" is rejected with the
                // usage text.
                if (mode != "w" && mode != "f" && mode != "c" && mode != "b" && mode != "oidc")
                {
                    ErrorUsage();
                    return -1;
                }

                // In verbose mode the tool waits for a key press here, after parsing and before
                // any configuration is read or changed.
                if (verbose)
                {
                    System.Console.WriteLine("Press any key to continue...");
                    System.Console.ReadKey();
                }

                // Extensions to route to the .aspx handler in the metabase ScriptMaps branch. An
                // empty value means the extension has no existing mapping; the ScriptMaps scan
                // replaces it with the index of the entry it finds, so that entry is overwritten
                // rather than duplicated.
                NameValueCollection mimeTypesList = new NameValueCollection();
                mimeTypesList.Add(".dvdoc_", String.Empty);
                mimeTypesList.Add(".pdf", String.Empty);
                mimeTypesList.Add(".rtf", String.Empty);
                mimeTypesList.Add(".doc", String.Empty);
                mimeTypesList.Add(".docx", String.Empty);
                mimeTypesList.Add(".xls", String.Empty);
                mimeTypesList.Add(".xlsx", String.Empty);
                mimeTypesList.Add(".xlsm", String.Empty);
                mimeTypesList.Add(".exe", String.Empty);
                mimeTypesList.Add(".cub", String.Empty);
                mimeTypesList.Add(".atom", String.Empty);
                mimeTypesList.Add(".atomsvc", String.Empty);
                mimeTypesList.Add(".vvv", String.Empty);




                // The InetStp key is only read here to tell whether IIS is present; when it is
                // absent the tool returns -1, with a message only in verbose mode.
                RegistryKey RK_p = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
                if (RK_p == null)
                {
                    if (verbose)
                    {
                        System.Console.WriteLine(@"IIS is not installed.");
                    }
                    return -1;
                }

                // The registry DWORD is unboxed straight to int. If the value is missing, the cast
                // throws, and the outer catch returns -1.
                int IISVersion = (int)RK_p.GetValue("MajorVersion");
                if (verbose)
                {
                    System.Console.WriteLine(@"IISVersion = " + IISVersion.ToString());
                }
                RK_p.Close();

                // Version 7 and later go through the applicationHost configuration API. Earlier
                // versions go through the ADSI metabase provider.
                if (IISVersion >= 7)
                {

                    // Section edits made through iisConfig stay in memory until CommitChanges
                    // after the loop. An exception inside the loop therefore reaches the outer
                    // catch without anything being written to applicationHost.
                    ServerManager iisManager = new ServerManager();
                    Configuration iisConfig = iisManager.GetApplicationHostConfiguration();

                    foreach (Site site in iisManager.Sites)
                    {
                        if (verbose)
                        {
                            System.Console.WriteLine("Site: " + site.Name);
                        }

                        try
                        {
                            // Sites that have no dvweb configuration path are skipped. Sites that
                            // have one get their sections edited even if the /dvweb application
                            // lookup below later fails for them.
                            if (iisManager.GetWebConfiguration(site.Name, "dvweb") == null)
                            {
                                continue;
                            }

                            // The location path has the form "<site name>/dvweb", for example
                            // "Default Web Site/dvweb", and scopes each GetSection call to that
                            // application.
                            string appPath = site.Name + "/dvweb";

                            // Anonymous authentication is enabled in every mode; only Windows
                            // authentication varies with the mode.
                            ConfigurationSection section = iisConfig.GetSection("system.webServer/security/authentication/anonymousAuthentication", appPath);
                            if (section != null)
                            {
                                if (verbose)
                                {
                                    System.Console.WriteLine("section " + section.SectionPath);
                                }
                                section.SetAttributeValue("enabled", "true");
                            }

                            section = iisConfig.GetSection("system.webServer/security/authentication/windowsAuthentication", appPath);
                            if (section != null)
                            {
                                if (verbose)
                                {
                                    System.Console.WriteLine("section " + section.SectionPath);
                                }
                                // Windows authentication is turned on only for mode w and
                                // explicitly turned off for all other modes.
                                if (mode == "w")
                                {
                                    section.SetAttributeValue("enabled", "true");
                                }
                                else
                                {
                                    section.SetAttributeValue("enabled", "false");
                                }
                            }

                            section = iisConfig.GetSection("system.webServer/defaultDocument", appPath);
                            if (section != null)
                            {
                                if (verbose)
                                {
                                    System.Console.WriteLine("section " + section.SectionPath);
                                }
                                section.SetAttributeValue("enabled", "true");

                                // The default document list is replaced as a whole: it is cleared,
                                // then given a single Default.aspx entry.
                                ConfigurationElement filesElem = section.ChildElements["files"];
                                filesElem.GetCollection().Clear();

                                ConfigurationElement addElem = filesElem.GetCollection().CreateElement("add");
                                addElem.SetAttributeValue("value", "Default.aspx");
                                filesElem.GetCollection().Add(addElem);
                            }

                            if (verbose)
                            {
                                System.Console.WriteLine("UpdateWebConfig...");
                            }
                            // Update Web Server Configuration
                            Application dvwebApp = site.Applications["/dvweb"];
                            // Only a site with a /dvweb application has its web.config rewritten,
                            // using the physical path of that application's first virtual
                            // directory. The break means later sites are neither edited nor
                            // rewritten.
                            if (dvwebApp != null)
                            {
                                UpdateWebConfig(verbose, dvwebApp.VirtualDirectories[0].PhysicalPath, mode, sqlInstance);
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Builds a message that includes one level of inner exception for
                            // verbose output, then rethrows to the outer catch. That catch logs
                            // the full chain and returns -1, skipping CommitChanges.
                            string errorMessage = ex.Message;
                            if (ex.InnerException != null)
                            {
                                errorMessage += " - InnerException: ";
                                errorMessage += ex.InnerException.Message;
                            }
                            if (verbose)
                            {
                                System.Console.WriteLine("exception: " + errorMessage);
                            }
                            throw ex;
                        }
                    }

                    // Writes all pending section changes to applicationHost in one step. If no
                    // site matched, nothing was changed and Main still reaches the success path.
                    iisManager.CommitChanges();
                }
                else
                {
                    // Returns the metabase name of the site entry, which is the site's numeric ID,
                    // or null when no site root contains a dvweb entry.
                    string dvwebID = FindDVWEBID(verbose);
                    if (dvwebID == null)
                    {
                        if (verbose)
                        {
                            System.Console.WriteLine("Cannot find dvweb in IIS metabase.");
                        }
                        return -1;
                    }

                    string dvDirPathInIIS = "IIS://localhost/W3svc/" + dvwebID + "/Root/dvweb";
                    if (verbose)
                    {
                        System.Console.WriteLine("Looking for " + dvDirPathInIIS);
                    }
                    DirectoryEntry dventry = new DirectoryEntry(dvDirPathInIIS);
                    if (dventry == null)
                    {
                        if (verbose)
                        {
                            System.Console.WriteLine("Cannot access to IIS metabase.");
                        }
                        return -1;
                    }

                    // Properties are handled in the order the metabase lists them. Path triggers
                    // the web.config rewrite when reached.
                    foreach (string key in dventry.Properties.PropertyNames)
                    {
                        if (verbose)
                        {
                            System.Console.WriteLine("PropertyName = " + key);
                        }
                        // AuthFlags is overwritten rather than merged: mode w stores 5 (NT |
                        // anonymous), and every other mode stores 1.
                        if (key == "AuthFlags")
                        {
                            if (mode == "w")
                            {
                                dventry.Properties[key][0] = MD_AUTH_NT | MD_AUTH_ANONYMOUS;
                            }
                            else
                            {
                                dventry.Properties[key][0] = MD_AUTH_ANONYMOUS;
                            }
                        }
                        else if (key == "Path")
                        {
                            // Path holds the virtual directory's physical folder. The web.config
                            // file is rewritten on disk as soon as this property is reached,
                            // before the metabase changes are committed at the end of the loop.
                            if (verbose)
                            {
                                System.Console.WriteLine("UpdateWebConfig...");
                            }
                            // Update Web Server Configuration
                            UpdateWebConfig(verbose, (string)dventry.Properties[key][0], mode, sqlInstance);
                        }
                        else if (key == "DirBrowseFlags")
                        {
                            // Existing flags are kept; for example, 0x3E becomes 0x4000003E.
                            dventry.Properties[key][0] = (int)dventry.Properties[key][0] | MD_DIRBROW_LOADDEFAULT;
                        }
                        else if (key == "EnableDefaultDoc")
                        {
                            dventry.Properties[key][0] = true;
                        }
                        else if (key == "DefaultDoc")
                        {
                            // The default document list is emptied and left with Default.aspx as
                            // its only entry.
                            dventry.Properties[key].Clear();
                            dventry.Properties[key].Add("Default.aspx");
                        }
                        else if (key == "ScriptMaps")
                        {
                            // Each ScriptMaps entry is a comma-separated string that starts with
                            // the extension and the handler executable. The scan takes the
                            // executable from the .aspx entry and records where each listed
                            // extension already appears.
                            string responseProcessPath = null;
                            for (int index = 0; index < dventry.Properties[key].Count; index++)
                            {
                                string[] keys = ((string)dventry.Properties[key][index]).Split(',');
                                if (keys[0] == ".aspx")
                                {
                                    responseProcessPath = keys[1];
                                }
                                else if (mimeTypesList[keys[0]] != null)
                                {
                                    // Stores the position as a string; for example, ".pdf" found
                                    // at index 3 stores "3", and the entry at that index is later
                                    // replaced in place.
                                    mimeTypesList[keys[0]] = index.ToString();
                                }
                            }
                            // Without an .aspx mapping there is no handler to copy, so the tool
                            // returns -1 before CommitChanges. Any web.config rewrite already
                            // triggered by an earlier Path property stays on disk.
                            if (responseProcessPath == null)
                            {
                                if (verbose)
                                {
                                    System.Console.WriteLine("Cannot find .aspx in ScriptMaps.");
                                }
                                return -1;
                            }
                            // Enumerating a NameValueCollection yields its keys in insertion
                            // order. Each extension gets the value "<ext>,<aspx handler>,1", which
                            // is appended when the extension had no entry and written over the
                            // recorded index when it had one.
                            foreach (string ext in mimeTypesList)
                            {
                                string value = ext +
                                    "," + responseProcessPath +
                                    ",1";
                                if (mimeTypesList[ext] == String.Empty)
                                {
                                    dventry.Properties[key].Add(value);
                                }
                                else
                                {
                                    dventry.Properties[key][int.Parse(mimeTypesList[ext])] = value;
                                }
                            }
                        }
                    }
                    // Pushes every property change made in the loop back to the metabase in one
                    // call.
                    dventry.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                // Sends the exception chain, up to five levels and with type names, to the
                // debugger output whether or not verbose mode is on.
                ZalviRo.Core.Win32.Kernel.OutputDebugString(ExceptionBase.GetMessage(true, ex, 5, true));

                if (verbose)
                {
                    System.Console.WriteLine(@"ERROR: " + ex.Message);
                }

                if (verbose)
                {
                    System.Console.WriteLine("Press any key to continue...");
                    System.Console.ReadKey();
                }

                // Every exception, including those from UpdateWebConfig and those rethrown from
                // the site loop, ends in this -1 return.
                return -1;
            }
            if (verbose)
            {
                System.Console.WriteLine("*** OK ***");
            }
            if (verbose)
            {
                System.Console.WriteLine("Press any key to continue...");
                System.Console.ReadKey();
            }
            return 0;
        }

        /// <summary>
        /// Walks the metabase tree site entry → child named ROOT → child named DVWEB, comparing
        /// names case-insensitively through ToUpper. It returns the first site's entry name, which
        /// the caller uses as the site ID, and returns null when none matches.
        /// </summary>
        static string FindDVWEBID(bool verbose)
        {
            string iisRootPath = @"IIS://localhost/W3svc";
            if (verbose)
            {
                System.Console.WriteLine(@"Looking for " + iisRootPath);
            }
            DirectoryEntry iisRoot = new DirectoryEntry(iisRootPath);
            if (iisRoot == null)
            {
                if (verbose)
                {
                    System.Console.WriteLine("Cannot access to IIS path " + iisRootPath);
                }
                return null;
            }

            foreach (DirectoryEntry IIsWebServer in iisRoot.Children)
            {
                string id = IIsWebServer.Name;
                foreach (DirectoryEntry e in IIsWebServer.Children)
                {
                    // Only the ROOT child of each site entry is searched; other children are
                    // skipped.
                    if (e.Name.ToUpper() != "ROOT")
                    {
                        continue;
                    }
                    foreach (DirectoryEntry entry in e.Children)
                    {
                        if (entry.Name.ToUpper() == "DVWEB")
                        {
                            return id;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the usage text both to the console and to the debugger output. The segments are
        /// appended into one string with no separators between them.
        /// </summary>
        static void ErrorUsage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Usage:");
            // The program name shown is the file name of the running executable, so the text
            // follows any renaming of the binary.
            string programName = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            sb.Append(programName).Append(" [/v] <sqlserver> w|f|c|b|oidc");
            sb.Append("where /v is optional for verbose mode.");
            sb.Append("w for for Windows Authentication.");
            sb.Append("f for Forms Authentication.");
            sb.Append("c for Custom ZalviRo Digest Authentication.");
            sb.Append("b for Custom ZalviRo Basic Authentication.");
            sb.Append("oidc for OpenID Connect Authentication.");
            sb.Append("(Note: this is an internal tool. The Fabrikam Configuration Wizard");
            sb.Append("should be used in order to change the Web Portal Authentication Mode)");
            string msg = sb.ToString();
            System.Console.WriteLine(msg);
            ZalviRo.Core.Win32.Kernel.OutputDebugString(msg + "\n");
        }

        /// <summary>
        /// Rewrites &lt;path&gt;\web.config in place for the chosen mode and SQL instance. Setting
        /// the attributes to Normal first lets a read-only file be opened for writing, and the
        /// original attributes are restored after saving. The document must contain the
        /// authentication, configuration/system.web, both location/system.web elements, httpModules
        /// and system.webServer/modules, plus configSections for modes c and b; otherwise a null
        /// reference exception propagates to Main, which returns -1.
        /// </summary>
        static void UpdateWebConfig(bool verbose, string path, string mode, string SQLInstance)
        {
            string webConfig = Path.Combine(path, "web.config");
            // Keeps the original attributes so they can be restored after the rewrite.
            FileAttributes fileAttr = System.IO.File.GetAttributes(webConfig);
            System.IO.File.SetAttributes(webConfig, System.IO.FileAttributes.Normal);

            // One read-write stream is used for both loading and saving, so the file is replaced
            // in place rather than recreated.
            FileStream fs = new FileStream(webConfig, FileMode.Open, FileAccess.ReadWrite);
            // Create a new XmlDocument  
            XmlDocument xmlDoc = new XmlDocument();

            // Preserve whitespace (do not mess up the formatting of the original document)
            // when the document is saved
            xmlDoc.PreserveWhitespace = true;

            // Load a document  
            xmlDoc.Load(fs);

            // Now find the authentication node  
            XmlNode authNode = xmlDoc.SelectSingleNode("descendant::authentication");

            // Maps each mode to the ASP.NET authentication mode: w gives Windows, f gives Forms,
            // and c, b and oidc give None, leaving authentication to the modules configured below.
            if (mode == "w")
            {
                // Update the Attribute value  
                authNode.Attributes["mode"].Value = "Windows";
            }
            else if (mode == "c" || mode == "b")
            {
                // Update the Attribute value  
                authNode.Attributes["mode"].Value = "None";
            }
            else if (mode == "oidc")
            {
                // Update the Attribute value  
                authNode.Attributes["mode"].Value = "None";
            }
            else
            {
                // Update the Attribute value  
                authNode.Attributes["mode"].Value = "Forms";
            }
            // A missing system.web/authorization element is created and appended at the end of
            // system.web.
            XmlNode systemWebNode = xmlDoc.SelectSingleNode("configuration/system.web");
            XmlNode authz = systemWebNode.SelectSingleNode("authorization");
            if (authz == null)
            {
                authz = xmlDoc.CreateNode(XmlNodeType.Element, "authorization", string.Empty);
                systemWebNode.AppendChild(authz);
            }

            // The variable is reused and now holds the first deny element under authorization,
            // whatever its users value.
            authNode = authz.SelectSingleNode("deny");

            // Mode oidc removes that first deny element. Every other mode adds deny users="?" only
            // when no deny element exists, so an existing deny is left unchanged.
            if (mode == "oidc")
            {
                if (verbose)
                {
                    System.Console.WriteLine("Removing system.web/authorization/deny[@users=\"?\"].");
                }
                if (authNode != null)
                {
                    authNode.ParentNode.RemoveChild(authNode);
                }
            }
            else
            {
                if (authNode == null)
                {
                    if (verbose)
                    {
                        System.Console.WriteLine("Adding system.web/authorization/deny[@users=\"?\"].");
                    }
                    XmlNode authDenyElementNode = xmlDoc.CreateNode(XmlNodeType.Element, "deny", string.Empty);

                    addAttribute(xmlDoc, authDenyElementNode, "users", "?");
                    authz.AppendChild(authDenyElementNode);
                }
            }

            // The two location paths get an allow users="*" rule only in mode f, and any
            // authorization element they hold is removed in the other modes.
            addOrRemoveAllowEveryone(mode, xmlDoc, "descendant::location[@path='WebQuery.ashx']/system.web");

            addOrRemoveAllowEveryone(mode, xmlDoc, "descendant::location[@path='r']/system.web");

            XmlNode configNode = xmlDoc.SelectSingleNode("configuration");

            // When created here, digest is false only in b. On an existing
            // element, only digest and enabled are rewritten.
            XmlNode authNewNode = configNode.SelectSingleNode("ZalviRoAuthentication");
            // For example, mode c on a file without the element creates it with enabled="true" and
            // digest="true", while mode f creates it with enabled="false" and digest="true".
            if (authNewNode == null)
            {
                if (verbose)
                {
                    System.Console.WriteLine("Creating configuration/ZalviRoAuthentication.");
                }
                authNewNode = xmlDoc.CreateNode(XmlNodeType.Element, "ZalviRoAuthentication", string.Empty);
                configNode.AppendChild(authNewNode);

                if (mode == "c" || mode == "b")
                {
                    addAttribute(xmlDoc, authNewNode, "enabled", "true");
                }
                else
                {
                    addAttribute(xmlDoc, authNewNode, "enabled", "false");
                }
                addAttribute(xmlDoc, authNewNode, "digest", mode == "b" ? "false" : "true");
                addAttribute(xmlDoc, authNewNode, "IDigestAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate");
                addAttribute(xmlDoc, authNewNode, "IBasicAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate");
                addAttribute(xmlDoc, authNewNode, "timeout", "0");
                addAttribute(xmlDoc, authNewNode, "realm", "ZalviRo Authentication");
                addAttribute(xmlDoc, authNewNode, "requireSSL", "false");
            }
            else
            {
                if (verbose)
                {
                    System.Console.WriteLine("updating configuration/ZalviRoAuthentication/@enabled");
                }

                if (mode == "c" || mode == "b")
                {
                    if (mode == "b")
                    {
                        // On an existing element, these calls replace the same-named attribute and
                        // move it to the front of the attribute list; the other attributes are
                        // left as they are.
                        addAttribute(true, xmlDoc, authNewNode, "digest", "false");
                    }
                    else
                    {
                        addAttribute(true, xmlDoc, authNewNode, "digest", "true");
                    }
                    addAttribute(true, xmlDoc, authNewNode, "enabled", "true");
                }
                else
                {
                    addAttribute(true, xmlDoc, authNewNode, "enabled", "false");
                }
            }

            // The system.web/httpModules node fetched here is reused by the c and b branch below.
            XmlNode webHttpModules = systemWebNode.SelectSingleNode("httpModules");
            // Mode oidc swaps the OAuth2Authentication module for OIDCHttpModule in both module
            // lists, and every other mode swaps them back. Adding is skipped when an entry with
            // that name already exists, so repeated runs do not create duplicates.
            if (mode == "oidc")
            {
                if (verbose)
                {
                    System.Console.WriteLine("Removing system.web/httpModules/add[@name=\"OAuth2Authentication\" type=\"DVWEB.OAuth2HttpModule\"].");
                }
                RemoveModule(xmlDoc, "OAuth2Authentication");
                if (verbose)
                {
                    System.Console.WriteLine("Creating system.web/httpModules/add[@name=\"OIDCHttpModule\" type=\"DVWEB.Code.OAuth2OIDC.OIDCHttpModule\"].");
                }
                AddModule(xmlDoc, "OIDCHttpModule", "DVWEB.Code.OAuth2OIDC.OIDCHttpModule");
            }
            else
            {
                if (verbose)
                {
                    System.Console.WriteLine("Removing system.web/httpModules/add[@name=\"OIDCHttpModule\" type=\"DVWEB.Code.OAuth2OIDC.OIDCHttpModule\"].");
                }
                RemoveModule(xmlDoc, "OIDCHttpModule");
                if (verbose)
                {
                    System.Console.WriteLine("Adding system.web/httpModules/add[@name=\"OAuth2Authentication\" type=\"DVWEB.OAuth2HttpModule\"].");
                }
                AddModule(xmlDoc, "OAuth2Authentication", "DVWEB.OAuth2HttpModule");
            }
            // Modes c and b register the custom authentication section and module once each. No
            // other mode removes these entries; they stay in place with the element's enabled
            // attribute set to false.
            if (mode == "c" || mode == "b")
            {
                XmlNode configSecNode = configNode.SelectSingleNode("configSections");

                // The variable is reused to look up the section declaration, so configSections
                // must exist for these modes.
                authNewNode = configSecNode.SelectSingleNode("section[@name=\"ZalviRoAuthentication\"]");
                if (authNewNode == null)
                {
                    if (verbose)
                    {
                        System.Console.WriteLine("Creating configSections/section[@name=\"ZalviRoAuthentication]\".");
                    }
                    XmlNode authSectionElementNode = xmlDoc.CreateNode(XmlNodeType.Element, "section", string.Empty);
                    configSecNode.AppendChild(authSectionElementNode);

                    addAttribute(xmlDoc, authSectionElementNode, "name", "ZalviRoAuthentication");
                    addAttribute(xmlDoc, authSectionElementNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthenticationSection");
                }

                authNewNode = webHttpModules.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");
                if (authNewNode == null)
                {
                    if (verbose)
                    {
                        System.Console.WriteLine("Creating system.web/httpModules/add[@name=\"ZalviRoAuthentication\"].");
                    }
                    XmlNode addSectionElementNode = xmlDoc.CreateNode(XmlNodeType.Element, "add", string.Empty);
                    webHttpModules.AppendChild(addSectionElementNode);
                    addAttribute(xmlDoc, addSectionElementNode, "name", "ZalviRoAuthentication");
                    addAttribute(xmlDoc, addSectionElementNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }

                XmlNode webserverModules = configNode.SelectSingleNode("system.webServer/modules");

                authNewNode = webserverModules.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");
                if (authNewNode == null)
                {
                    if (verbose)
                    {
                        System.Console.WriteLine("Creating system.webServer/modules/add[@name=\"ZalviRoAuthentication\"].");
                    }
                    XmlNode webserverAddSectionElementNode = xmlDoc.CreateNode(XmlNodeType.Element, "add", string.Empty);
                    webserverModules.AppendChild(webserverAddSectionElementNode);
                    addAttribute(xmlDoc, webserverAddSectionElementNode, "name", "ZalviRoAuthentication");
                    addAttribute(xmlDoc, webserverAddSectionElementNode, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }
            }

            // PostWindowsAuthentication is enabled only in mode w. When the element is missing,
            // the warning is printed even outside verbose mode, and processing continues.
            XmlNode custAuthNode = configNode.SelectSingleNode("PostWindowsAuthentication");
            if (custAuthNode == null)
            {
                System.Console.WriteLine("WARNING: configuration/PostWindowsAuthentication does not exist");
            }
            else
            {
                if (verbose)
                {
                    System.Console.WriteLine("updating configuration/PostWindowsAuthentication/@enabled");
                }
                if (mode == "w")
                {
                    addAttribute(true, xmlDoc, custAuthNode, "enabled", "true");
                }
                else
                {
                    addAttribute(true, xmlDoc, custAuthNode, "enabled", "false");
                }
            }

            // The instance name is inserted verbatim; for example, "SRV\SQL" gives
            // "Server=SRV\SQL; Database=DataSetReport; Trusted_Connection=Yes;".
            string dataSetReportDsn = string.Format(@"Server={0}; Database=DataSetReport; Trusted_Connection=Yes;", SQLInstance);
            string membershipDsn = string.Format("Data Source={0}; Integrated Security=SSPI; Initial Catalog=aspnetdb", SQLInstance);

            XmlNode dataSetReportNode = configNode.SelectSingleNode("connectionStrings/add[@name='DataSetReport']");

            if (dataSetReportNode != null)
            {
                // The connection string is replaced only when it differs. A missing DataSetReport
                // entry is not created, and neither is a missing LocalSqlServer entry below.
                if (dataSetReportNode.Attributes["connectionString"].Value != dataSetReportDsn)
                {
                    dataSetReportNode.Attributes["connectionString"].Value = dataSetReportDsn;
                }
            }

            XmlNode localSQLServerNode = configNode.SelectSingleNode("connectionStrings/add[@name='LocalSqlServer']");
            if (localSQLServerNode != null)
            {
                if (localSQLServerNode.Attributes["connectionString"].Value != membershipDsn)
                {
                    localSQLServerNode.Attributes["connectionString"].Value = membershipDsn;
                }
            }

            // Save to web.config  
            fs.Seek(0, SeekOrigin.Begin);
            // Saving starts at offset 0 after the seek, so the new text overwrites the old bytes
            // from the start of the file.
            xmlDoc.Save(fs);

            // Trim the file just in case the new doc is shorter
            fs.SetLength(fs.Seek(0, SeekOrigin.Current));

            fs.Close();
            // Restores the attributes saved at the start, for example read-only, after the stream
            // is closed.
            System.IO.File.SetAttributes(webConfig, fileAttr);
        }

        /// <summary>
        /// With insert true the new attribute is prepended, otherwise it is appended. In both cases
        /// XmlAttributeCollection first removes any attribute with the same name, so the call
        /// replaces the attribute rather than duplicating it. The value is assigned after
        /// insertion, and the attribute is returned.
        /// </summary>
        static XmlAttribute addAttribute(bool insert, XmlDocument cfgDoc, XmlNode node, String name, String value)
        {
            XmlAttribute newAttribute = cfgDoc.CreateAttribute(name);
            if (insert)
            {
                node.Attributes.Prepend(newAttribute);
            }
            else
            {
                node.Attributes.Append(newAttribute);
            }
            newAttribute.Value = value;
            return newAttribute;
        }

        /// <summary>
        /// The append form is used when building new elements, so their attributes appear in the
        /// order of the calls.
        /// </summary>
        static XmlAttribute addAttribute(XmlDocument cfgDoc, XmlNode node, String name, String value)
        {
            return addAttribute(false, cfgDoc, node,  name, value);
        }

        static XmlAttribute insertAttribute(XmlDocument cfgDoc, XmlNode node, String name, String value)
        {
            return addAttribute(true, cfgDoc, node,  name, value);
        }

        /// <summary>
        /// Only mode f allows everyone; every other mode removes the location's authorization
        /// element.
        /// </summary>
        static void addOrRemoveAllowEveryone(string mode, XmlDocument cfgDoc, string xPath)
        {
            addOrRemoveAllowEveryone( mode == "f",  cfgDoc, xPath);
        }

        /// <summary>
        /// An existing authorization element is removed when allowEveryone is false. One with allow
        /// users="*" is added only when none exists and allowEveryone is true. A forms run on a
        /// file that already has the element therefore keeps it. The xPath must match a node, or
        /// this throws.
        /// </summary>
        static void addOrRemoveAllowEveryone(bool allowEveryone, XmlDocument cfgDoc, string xPath)
        {
            XmlNode xmlNode = cfgDoc.SelectSingleNode(xPath);

            XmlNode authzPNode = xmlNode.SelectSingleNode("authorization");
            if (authzPNode == null)
            {
                if (allowEveryone)
                {
                    // The new element holds a single allow users="*" child and is appended after
                    // the location's existing children.
                    authzPNode = cfgDoc.CreateNode(XmlNodeType.Element, "authorization", string.Empty);
                    XmlNode allowNode = cfgDoc.CreateNode(XmlNodeType.Element, "allow", string.Empty);

                    XmlAttribute attr = cfgDoc.CreateAttribute("users");
                    attr.Value = "*";
                    allowNode.Attributes.Append(attr);
                    authzPNode.AppendChild(allowNode);
                    xmlNode.AppendChild(authzPNode);
                }
            }
            else if (!allowEveryone)
            {
                // remove /configuration/location['r']/authorization/
                xmlNode.RemoveChild(authzPNode);
            }
        }

        /// <summary>
        /// Adds an add element with the given name and type under both system.web/httpModules and
        /// system.webServer/modules, each only when no entry with that name is already present. An
        /// existing entry keeps its current type. The name is placed inside a double-quoted XPath
        /// literal.
        /// </summary>
        static void AddModule(XmlDocument cfgDoc, string name, string type)
        {
            XmlNode configNode = cfgDoc.SelectSingleNode("configuration");
            XmlNode webHttpModules = configNode.SelectSingleNode("system.web/httpModules");
            XmlNode httpModuleAddNode = webHttpModules.SelectSingleNode("add[@name=\"" + name+ "\"]");

            if (httpModuleAddNode == null)
            {
                httpModuleAddNode = cfgDoc.CreateNode(XmlNodeType.Element, "add", string.Empty);
                webHttpModules.AppendChild(httpModuleAddNode);
                addAttribute(cfgDoc, httpModuleAddNode, "name", name);
                addAttribute(cfgDoc, httpModuleAddNode, "type", type);
            }
            XmlNode webserverModules = configNode.SelectSingleNode("system.webServer/modules");
            XmlNode moduleAddNode = webserverModules.SelectSingleNode("add[@name=\"" + name + "\"]");
            if (moduleAddNode == null)
            {
                moduleAddNode = cfgDoc.CreateNode(XmlNodeType.Element, "add", string.Empty);
                webserverModules.AppendChild(moduleAddNode);
                addAttribute(cfgDoc, moduleAddNode, "name", name);
                addAttribute(cfgDoc, moduleAddNode, "type", type);
            }
        }

        /// <summary>
        /// Removes the first add element with the given name from each of the two module lists. A
        /// list without such an entry is left unchanged, but both parent elements must exist.
        /// </summary>
        static void RemoveModule(XmlDocument cfgDoc, string name)
        {
            XmlNode configNode = cfgDoc.SelectSingleNode("configuration");
            XmlNode webHttpModules = configNode.SelectSingleNode("system.web/httpModules");
            XmlNode httpModuleAddNode = webHttpModules.SelectSingleNode("add[@name=\"" + name + "\"]");

            if (httpModuleAddNode != null)
            {
                httpModuleAddNode.ParentNode.RemoveChild(httpModuleAddNode);
            }
            XmlNode webserverModules = configNode.SelectSingleNode("system.webServer/modules");
            XmlNode moduleAddNode = webserverModules.SelectSingleNode("add[@name=\"" + name + "\"]");
            if (moduleAddNode != null)
            {
                moduleAddNode.ParentNode.RemoveChild(moduleAddNode);
            }
        }
    }
}
