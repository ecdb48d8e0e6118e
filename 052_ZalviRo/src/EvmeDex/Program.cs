/*
 * Switches the authentication mode of an IIS application, by default /CnDOData. Main checks the
 * arguments, resets the type of a configuration file whose path comes from Settings, and reads the
 * IIS major version from the registry. ConfigureIIS7 then finds the application, turns the
 * anonymous, basic and windows authentication sections on or off, commits them, and passes the
 * application's folder to UpdateWebConfig, which rewrites web.config in place. All messages go
 * through TRACE/TRACELN, which write to the console and also collect into one shared buffer.
 */
using System;
using System.Text;
using System.Reflection;
using System.Security.Principal;
using System.IO;
using System.Xml;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using ADSI = System.DirectoryServices;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.OData.Server.Configuration;
using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Environment;

namespace EvmeDex
{
    class Program
    {
        #region Trace
        /// <summary>
        /// Buffer shared by TRACE and TRACELN; it keeps a copy of everything they print for the
        /// life of the process, and GetAllTrace returns it.
        /// </summary>
        static StringBuilder _sb = new StringBuilder();
        static void TRACE(string s)
        {
            Console.Write(s);
            _sb.Append(s);
        }
        /// <summary>
        /// Appends Environment.NewLine itself so the buffer ends up with the same line breaks as
        /// the console.
        /// </summary>
        static void TRACELN(string s)
        {
            Console.WriteLine(s);
            _sb.Append(s + Environment.NewLine);
        }
        static string GetAllTrace()
        {
            return _sb.ToString();
        }
        #endregion

        #region authentication

        private static int MD_AUTH_NT = 0x00000004;
        private static int MD_AUTH_ANONYMOUS = 0x00000001;
        private static int MD_DIRBROW_LOADDEFAULT = 0x40000000;
        #region Mandatory assembly resolver

        /// <summary>
        /// Static field initializers run before Main. The resolver is then already in place when
        /// the first ZalviRo assembly is loaded from the ZalviRo folder next to the executable.
        /// </summary>
        private static SimpleCurrentDomainAssemblyResolver assemblyResolver = new SimpleCurrentDomainAssemblyResolver(
            System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location), "ZalviRo")
            , "zalviro.*.dll"
            , "zalviro."
            );
        #endregion
        
        #region Special extra assembly location dependeing of Deploy or Msi Test folders
        /// <summary>
        /// Static initializers run in the order they appear, so this runs after the resolver above.
        /// It is built from the value of the D7VISION_PATH environment variable.
        /// </summary>
        private static AddPathIfNotPresent addVisionPathIfNotPresent = new AddPathIfNotPresent(Helper.GetEnvironmentVariable("D7VISION_PATH"));
        #endregion

        /// <summary>
        /// Sets the "enabled" attribute of section
        /// system.webServer/security/authentication/&lt;name&gt; at location
        /// "&lt;site&gt;/&lt;app&gt;" in the applicationHost configuration. Nothing is saved until
        /// the caller calls CommitChanges on the same ServerManager.
        /// </summary>
        private static void EnableAuthentication(ServerManager mgr, string webSite, string appName, string name, bool enabled)
        {
            Configuration config = mgr.GetApplicationHostConfiguration();
            ConfigurationSection authSection = config.GetSection("system.webServer/security/authentication/" + name, webSite + "/" + appName);
            authSection["enabled"] = enabled;
        }
        /// <summary>
        /// Returns the exception instead of throwing it, so one failing section does not stop the
        /// caller from setting the other two.
        /// </summary>
        private static Exception TryEnableAuthentication(ServerManager mgr, string webSite, string appName, string name, bool enabled)
        {
            Exception ex;
            try
            {
                EnableAuthentication(mgr, webSite, appName, name, enabled);
                ex = null;
            }
            catch (Exception e)
            {
                ex = e;
            }
            return ex;
        }
        /// <summary>
        /// Reports the result only when verbose is set, and even then it prints only a warning
        /// line, not the exception details. Otherwise a failure is silently dropped.
        /// </summary>
        private static void TryEnableAuthentication(bool verbose,ServerManager mgr, string webSite, string appName, string name, bool enabled)
        {
            Exception e = TryEnableAuthentication(mgr, webSite, appName, name, enabled);
            if (verbose)
            {
                if (null != e)
                    TRACELN("warning: setting [" + name + "] to " + enabled.ToString() + " failed.");
                else
                    TRACELN("[" + name + "] set to " + enabled.ToString());
            }
        }
        /// <summary>
        /// Walks every site and each of its applications. On a match, the mode picks the sections:
        /// "wb" sets anonymous off, basic on, windows on. "w" sets anonymous on, basic off, windows
        /// on. Any other mode ("c", "b") sets anonymous on and the other two off.
        /// </summary>
        private static void ConfigureIIS7(bool verbose,string authMode,string dataSourceForWebLogin,string appName = "CnDOData")
        {
            ServerManager mgr = new ServerManager();

            foreach (Site site in mgr.Sites)
            {
                if (verbose) TRACELN(string.Format("SITE {0} (id={1})", site.Name, site.Id));

                foreach (Application app in site.Applications)
                {
                    if (verbose) TRACELN(string.Format("\tAPPLICATION: {0}", app.Path));
                    Configuration config = app.GetWebConfiguration();

                    // The comparison ignores case, so appName "CnDOData" also matches an
                    // application at "/cndodata".
                    if (0 == String.Compare(app.Path, "/"+appName, true))
                    {
                        if ("wb" == authMode)
                        {
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "anonymousAuthentication", false);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "basicAuthentication", true);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "windowsAuthentication", true);
                        }
                        else if ("w" == authMode)
                        {
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "anonymousAuthentication", true);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "basicAuthentication", false);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "windowsAuthentication", true);
                        }
                        else
                        {
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "anonymousAuthentication", true);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "basicAuthentication", false);
                            TryEnableAuthentication(verbose, mgr, site.Name, appName, "windowsAuthentication", false);
                        }

                        // The IIS changes are committed before web.config is edited, so they stay
                        // in place even if UpdateWebConfig throws afterwards.
                        mgr.CommitChanges();
                        // The physical path of the first virtual directory is taken as the folder
                        // that holds web.config.
                        UpdateWebConfig(verbose, app.VirtualDirectories[0].PhysicalPath, authMode, dataSourceForWebLogin);
                        // Leaves only the application loop. The remaining sites are still scanned,
                        // so an application with the same path under another site is configured as
                        // well.
                        break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the config file path from the setting "zalviro.cndodata.settings.filepath", resets
        /// its section type, then opens it once as a check. Any exception here reaches Main's catch
        /// before any IIS change has been made.
        /// </summary>
        private static void SetCnDODataServerConfigType()
        {
            bool verbose = true;
            Settings settings = new Settings();
            string configPath = settings.GetProperty("zalviro.cndodata.settings.filepath");
            // Update type
            if (verbose)
                TRACELN("Check/update config type in " + configPath);

            CustomConfigSection<CnDODataServerConfig>.SetType(configPath, null);

            
            // open CnDODataServerConfig for test/verif
            var config = CustomConfigSection<CnDODataServerConfig>.Open(configPath, false, false);

        }
        /// <summary>
        /// Expects "[/v] &lt;data source&gt; &lt;mode&gt;". Returns 0 on success. It returns -1 on
        /// a usage error, when IIS is missing, or on any exception.
        /// </summary>
        static int Main(string[] args)
        {
            TRACELN(Environment.CommandLine);
            TRACELN(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location), "ZalviRo"));

            bool verbose = true;
            string mode = null;
            string datasourceForWebLogin = null;
            
            int modeIndex = 0;
            int dataSourceIndex = 1;
            int exitCode = 0;
            try
            {
                #region usage
                // Only 2 or 3 arguments are accepted; any other count prints the usage text.
                if (args.Length != 2 && args.Length != 3)
                {
                    ErrorUsage();
                    return -1;
                }
                else
                {
                    // With three arguments the first must be exactly "/v". Both indexes then shift
                    // by one: for "/v srv b", the data source is "srv" and the mode is "b".
                    if (args.Length == 3)
                    {
                        if (args[0] != "/v")
                        {
                            ErrorUsage();
                            return -1;
                        }
                        verbose = true;
                        modeIndex++;
                        dataSourceIndex++;
                    }

                    // The first argument after the optional /v is read as the data source, and the
                    // next one as the mode.
                    datasourceForWebLogin = args[modeIndex];
                    mode = args[dataSourceIndex];
                    // The mode must match one of the four values exactly, in lower case.
                    if ((mode != "w") && (mode != "wb") && (mode != "c") && (mode != "b"))
                    {
                        ErrorUsage();
                        return -1;
                    }
               }
                #endregion
                SetCnDODataServerConfigType();

                // The presence of the InetStp key under HKLM is used as the check that IIS is
                // installed.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\InetStp");
                if (key == null)
                {
                    if (verbose)
                        TRACELN("IIS is not installed.");
                    return -1;
                }

                // Unboxes the registry value. If MajorVersion is missing, the cast of null throws,
                // and the catch below turns that into exit code -1.
                int iisVersion = (int)key.GetValue("MajorVersion");
                if (verbose)
                    TRACELN("IISVersion = " + iisVersion.ToString());
                key.Close();

                if (iisVersion >= 7)
                {
                    ConfigureIIS7(verbose,mode, datasourceForWebLogin, "CnDOData");
                }
                else
                {
                    // Thrown into the catch below, which prints it and sets the exit code to -1.
                    throw new Exception("IIS 7.0 or greater is required.");
                }
                TRACELN("*** OK ***");
            }
            catch (Exception e)
            {
                // Builds the message with the core exception helper, then appends the stack trace
                // when one exists.
                string msg = ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true);
                if (null != e.StackTrace)
                    msg += Environment.NewLine + e.StackTrace;
                TRACELN("ERROR: " + msg);
                exitCode = -1;
            }
            
            return exitCode;
        }
        /// <summary>
        /// Walks the IIS metabase through ADSI. It returns the Name of the first W3SVC child whose
        /// ROOT entry contains a CNDODATA entry, or null if none does. Names are upper-cased before
        /// comparing, so case does not matter.
        /// </summary>
        private static string FindCnDODataID(bool verbose)
        {
            string path = "IIS://localhost/W3svc";
            if (verbose) TRACELN("Looking for " + path);
            ADSI.DirectoryEntry w3svc = new ADSI.DirectoryEntry(path);
            if (w3svc == null)
            {
                if (verbose) TRACELN("Cannot access to IIS path " + path);
                return null;
            }

            foreach (ADSI.DirectoryEntry site in w3svc.Children)
            {
                string id = site.Name;
                foreach (ADSI.DirectoryEntry site1 in site.Children)
                {
                    if (site1.Name.ToUpper() == "ROOT")
                    {
                        foreach (ADSI.DirectoryEntry site2 in site1.Children)
                        {
                            if (site2.Name.ToUpper() == "CNDODATA")
                            {
                                return id;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prints the usage text through TRACELN, using the running executable's file name in the
        /// syntax line.
        /// </summary>
        private static void ErrorUsage()
        {
            TRACELN("Usage:");
            String fileName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            TRACELN(string.Format("{0} [/v] <data_source_for_basic_authentication or \"\"> w|wb|c|b", fileName));
            TRACELN("Where /v is optional for verbose mode.");
            TRACELN("w for for Windows Authentication");
            TRACELN("wb for for Windows Authentication with Basic authentication allowed");
            TRACELN("c for Custom ZalviRo Digest Authentication (for test/not supported from Excel)");
            TRACELN("b for Custom ZalviRo Basic Authentication");
            TRACELN("(Note: this is an internal tool. The Fabrikam Configuration Wizard");
            TRACELN("should be used in order to change the OData Portal Authentication Mode.)");
        }
        #region update web.config
        /// <summary>
        /// Maps the mode onto web.config. It saves the file's attributes and clears them so the
        /// file can be written, loads and edits the XML through one read/write stream, writes back
        /// over the same stream, and then restores the attributes. The authentication element and
        /// its "mode" attribute must exist, or this throws.
        /// </summary>
        private static void UpdateWebConfig(bool verbose,string path, string mode, string datasourceForWebLogin)
        {
            string webconfigPath = System.IO.Path.Combine(path, "web.config");
            FileAttributes attrs = File.GetAttributes(webconfigPath);
            File.SetAttributes(webconfigPath, FileAttributes.Normal);

            FileStream fs = new FileStream(webconfigPath, FileMode.Open, FileAccess.ReadWrite);
            XmlDocument cfgDoc = new XmlDocument();
            // With no resolver, no external resources such as DTDs are fetched while loading.
            cfgDoc.XmlResolver = null;
            // Keeps the original whitespace, so the saved file differs only where nodes were
            // changed.
            cfgDoc.PreserveWhitespace = true;
            cfgDoc.Load(fs);
            // Selects the first authentication element anywhere in the document, in document
            // order, whatever its parent is.
            XmlNode authenNode = cfgDoc.SelectSingleNode("descendant::authentication");
            // "w"/"wb" set mode to Windows and "c"/"b" set it to None. Forms is used only for any
            // other value, which Main never passes.
            if (mode == "w" || mode == "wb")
                authenNode.Attributes["mode"].Value = "Windows";
            else if (mode == "c" || mode == "b")
                authenNode.Attributes["mode"].Value = "None";
            else
                authenNode.Attributes["mode"].Value = "Forms";

            // The document element must be named "configuration"; otherwise root is null and the
            // next line throws.
            XmlNode root = cfgDoc.SelectSingleNode("configuration");
            XmlNode zalviro = root.SelectSingleNode("ZalviRoAuthentication");


            // When the element is missing, it is created with the full attribute set. enabled is
            // true for c/b, digest is true only for c, and dataSourceForWebLogin is filled only
            // for b.
            if (null == zalviro)
            {
                // Not exist
                if (verbose) TRACELN("Creating configuration/ZalviRoAuthentication.");
                zalviro = cfgDoc.CreateNode(XmlNodeType.Element, "ZalviRoAuthentication", String.Empty);
                root.AppendChild(zalviro);
                if (mode == "c" || mode == "b")
                    addAttribute(cfgDoc, zalviro, "enabled", "true");
                else
                    addAttribute(cfgDoc, zalviro, "enabled", "false");
                addAttribute(cfgDoc, zalviro, "digest", "c" == mode ? "true" : "false");
                addAttribute(cfgDoc, zalviro, "dataSourceForWebLogin", ("b" == mode ? datasourceForWebLogin : String.Empty));
                addAttribute(cfgDoc, zalviro, "IDigestAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate");
                addAttribute(cfgDoc, zalviro, "IBasicAuthenticate", "DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate");

                addAttribute(cfgDoc, zalviro, "timeout", "0");
                addAttribute(cfgDoc, zalviro, "realm", "ZalviRo Authentication");
                addAttribute(cfgDoc, zalviro, "requireSSL", "false");
            }
            else
            {
                // An XmlAttributeCollection replaces an attribute of the same name when one is
                // added, so these calls overwrite the existing values without duplicating them.
                // For w/wb only "enabled" changes; digest and dataSourceForWebLogin keep their
                // earlier values.
                if (verbose) TRACELN("updating configuration/ZalviRoAuthentication/@enabled");
                if (mode == "c" || mode == "b")
                {
                    if (mode == "b")
                    {
                        addAttribute(true, cfgDoc, zalviro, "digest", "false");
                        addAttribute(cfgDoc, zalviro, "dataSourceForWebLogin", datasourceForWebLogin);
                    }
                    else
                    {
                        addAttribute(true, cfgDoc, zalviro, "digest", "true");
                        addAttribute(cfgDoc, zalviro, "dataSourceForWebLogin", String.Empty);
                    }
                    addAttribute(true, cfgDoc, zalviro, "enabled", "true");
                }
                else
                    addAttribute(true, cfgDoc, zalviro, "enabled", "false");
            }

            // Registers the section and the two modules only for c/b, and each one only if it is
            // missing, so running the tool again adds no duplicates. configSections,
            // system.web/httpModules and system.webServer/modules must already exist. Nothing here
            // removes them for w/wb.
            if (mode == "c" || mode == "b")
            {
                XmlNode configSectionsNode = root.SelectSingleNode("configSections");
                zalviro = configSectionsNode.SelectSingleNode("section[@name=\"ZalviRoAuthentication\"]");
                if (null == zalviro)
                {
                    if (verbose) Console.WriteLine("Creating configSections/section[@name=\"ZalviRoAuthentication]\".");
                    XmlNode node = cfgDoc.CreateNode(XmlNodeType.Element, "section", String.Empty);
                    configSectionsNode.AppendChild(node);
                    addAttribute(cfgDoc, node, "name", "ZalviRoAuthentication");
                    addAttribute(cfgDoc, node, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthenticationSection");
                }

                XmlNode systemWebNode = root.SelectSingleNode("system.web/httpModules");
                zalviro = systemWebNode.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");
                if (null == zalviro)
                {
                    if (verbose) TRACELN("Creating system.web/httpModules/add[@name=\"ZalviRoAuthentication\"].");
                    XmlNode node = cfgDoc.CreateNode(XmlNodeType.Element, "add", String.Empty);
                    systemWebNode.AppendChild(node);
                    addAttribute(cfgDoc, node, "name", "ZalviRoAuthentication");
                    addAttribute(cfgDoc, node, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }

                var systemWebSerNode = root.SelectSingleNode("system.webServer/modules");
                zalviro = systemWebSerNode.SelectSingleNode("add[@name=\"ZalviRoAuthentication\"]");
                if (null == zalviro)
                {
                    if (verbose) TRACELN("Creating system.webServer/modules/add[@name=\"ZalviRoAuthentication\"].");
                    XmlNode node = cfgDoc.CreateNode(XmlNodeType.Element, "add", String.Empty);
                    systemWebSerNode.AppendChild(node);
                    addAttribute(cfgDoc, node, "name", "ZalviRoAuthentication");
                    addAttribute(cfgDoc, node, "type", "DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication");
                }
            }

            // save changes
            fs.Seek(0, SeekOrigin.Begin);
            // Writes from offset 0 over the old content.
            cfgDoc.Save(fs);
            // Truncates at the end of what was just written. For example, if the original file was
            // 1200 bytes and the new XML is 1100 bytes, the stale last 100 bytes are cut off.
            fs.SetLength(fs.Seek(0, SeekOrigin.Current));
            fs.Close();

            // Puts back the attributes saved at the start, for example a read-only flag.
            File.SetAttributes(webconfigPath, attrs);
        }
        /// <summary>
        /// The attribute is attached first and its value set afterwards. insert=true places it at
        /// the front of the attribute list; false places it at the end.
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
        #endregion
        /// <summary>
        /// Sets anonymous authentication on "Default Web Site/CnDOData" and commits. It then prints
        /// every site, application and virtual directory, and waits for Enter.
        /// </summary>
        private static void Test()
        {
            bool verbose = true;

            ServerManager mgr = new ServerManager();

            Configuration config = mgr.GetWebConfiguration("CnDOData");

            ConfigurationSection authSection = config.GetSection("configPaths");
            EnableAuthentication(mgr, "Default Web Site", "CnDOData", "anonymousAuthentication", true);
            mgr.CommitChanges();

            foreach (Site site in mgr.Sites)
            {
                TRACELN(string.Format("SITE {0}", site.Name));

                foreach (Application app in site.Applications)
                {
                    TRACELN(string.Format("\tAPPLICATION: {0}", app.Path));
                    foreach (VirtualDirectory vDir in app.VirtualDirectories)
                        TRACELN(string.Format("\t\tVirtual Dir: {0}, {1}", vDir.Path, vDir.PhysicalPath));
                    string path = app.VirtualDirectories[0].PhysicalPath;
                }
            }

            Console.ReadLine();
        }
    }
}
