/*
 * Routes each dotted setting key to the class that owns it. GetProperty and WriteProperty
 * lowercase the key and look it up in a static table that pairs keys with handler types. They then
 * create a fresh instance of the mapped type and forward the call with the key exactly as the
 * caller gave it. The class is itself an ISettingProperty, so COM and .NET callers use one object
 * for every key, while each handler keeps its own rules for turning its keys into paths. No
 * handler is cached, and an unknown key ends in a KeyNotFoundException before any handler runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.Configuration.Common
{
    /// <summary>
    /// Exposed to COM with a fixed class identifier and ISettingProperty as its default interface,
    /// so native and script clients can create it and call GetProperty or WriteProperty by key. A
    /// managed exception thrown here, such as the unknown-key one, reaches a COM caller as a
    /// failure HRESULT rather than as an exception object.
    /// </summary>
    [ComVisible(true)]
    [Guid("44ACD484-5365-4A01-BD48-C2D6059BBC3D")]
    [ComDefaultInterface(typeof(ISettingProperty))]
    public class Settings : ISettingProperty
    {
        /// <summary>
        /// Turns a key into a ready handler. The key is lowercased only for the table lookup, so
        /// "ZalviRo.Report.Models.Path" and "zalviro.report.models.path" find the same entry. A
        /// null key throws NullReferenceException at ToLower, before any lookup. Each mapped type
        /// must implement ISettingProperty and have a public parameterless constructor, otherwise
        /// CreateInstance or the cast throws. A new instance is built on every call, so no handler
        /// instance state carries over between calls made through this class.
        /// </summary>
        protected ISettingProperty GetPropertyHandler(string NameSpace)
        {
            // Stays null only on the path that throws, so a handler that is returned is never
            // null.
            ISettingProperty Setting = null;

            // TryGetValue keeps a miss on the else branch instead of letting the indexer throw, so
            // the key can be written to the debugger output first. The dictionary itself compares
            // keys case-sensitively, which is why every key in the table is written in lowercase
            // to match the lowercased input.
            if (mapNameSpace2ISettingPropertyType.TryGetValue(NameSpace.ToLower(), out Type settingPropertyType))
            {
                // CreateInstance runs the handler's constructor and, on first use of that type,
                // its static field initialisers. A failure inside a handler's type setup therefore
                // surfaces here, wrapped in the exception the runtime raises for it.
                Setting = (ISettingProperty)Activator.CreateInstance(settingPropertyType);
            }
            else
            {
                // Writes the key, in its original casing, to any attached debugger before the
                // throw, so a miss shows up even when the caller swallows the exception. The
                // trailing newline ends the line in the debugger output.
                ZalviRo.Core.Win32.Kernel.OutputDebugString("Unknown namespace: " + NameSpace + "\n");
                // Both GetProperty and WriteProperty pass through here before touching a handler,
                // so both throw this same exception for a key missing from the routing table.
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }
            // The handler is returned without being stored anywhere, so each GetProperty or
            // WriteProperty call owns its instance, and the instance can be collected once that
            // call ends.
            return Setting;
        }

        #region ISettingProperty Members
        /// <summary>
        /// Returns whatever the owning handler computes for the key, for the handlers shown a path
        /// under the RENRINO program-data folder. The key is forwarded with its original casing,
        /// not the lowercased form used for routing. The report and web handlers look it up as
        /// given in their own tables, so through them only the lowercase spelling resolves, and a
        /// mixed-case key passes routing and then fails with their KeyNotFoundException. Example:
        /// "zalviro.web.mimemapping.definitionsfilepath" goes to the web handler, which returns the
        /// MimeTypes.xml path.
        /// </summary>
        public string GetProperty(string NameSpace)
        {
            // Each call has two steps: routing and construction in GetPropertyHandler, then the
            // handler's own lookup. An exception from either step reaches the caller unchanged.
            return GetPropertyHandler(NameSpace).GetProperty(NameSpace);
        }

        /// <summary>
        /// Forwards the write to the owning handler under the same routing and casing rules as
        /// GetProperty. Whether anything is stored depends wholly on the handler. The report and
        /// web handlers throw NotImplementedException, so writes to their keys fail even though
        /// routing succeeds.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            // The handler instance is dropped after this call, so any write it keeps must go to
            // storage outside the instance.
            GetPropertyHandler(NameSpace).WriteProperty(NameSpace, value);
        }
        #endregion

        /// <summary>
        /// Routing table from lowercase key to handler type. Many keys share one type, and each
        /// handler's own table decides what its keys resolve to; this table only decides which
        /// handler runs. A new key must be added here in lowercase and also to the handler's table,
        /// or routing succeeds and the handler then rejects the key. The collection initializer
        /// calls Add, so a duplicate key throws ArgumentException during static initialisation.
        /// Every later use of this class then throws TypeInitializationException.
        /// </summary>
        private static readonly IDictionary<string, Type> mapNameSpace2ISettingPropertyType = new Dictionary<string, Type>()
        {
            // START NameSpace -> Type
            { "zalviro.data.ddi.config.path", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.aliases.filepath", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.sqlserver.filepath", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.aliases.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddix2ddi.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddisql.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddidss.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddiip4.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddibigquery.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddibaibuilder.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddisalesforce.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddim3.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddisap.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddiwebservices.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddioledb.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddiadomd.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddidic.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddipowerbi.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddiodbc.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.data.ddi.ddibuildermodel.ini", typeof(ZalviRo.Data.Ddi.Common.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.path", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.companies.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.ddi.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.data.domain.paths.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.menu.links.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.menus.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.model.parameters.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.mod.parameters.user.values.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.model.parameters.values.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.passwords.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.user.domains.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.user.domains.links.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rights.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rights.values.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rights.user.values.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.users.dat.filepath", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.companies.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.ddp.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.ddi.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.pass.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.udl.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.ud.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.users.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.menus.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.menulink.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.modp.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.modpval.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.modpuval.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rights.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rightsval.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.secure.prod.data.export.rightsuval.dat", typeof(ZalviRo.Secure.Configuration.Settings) },
            { "zalviro.portal.google.visualization.query.jvm.config.filepath", typeof(ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Configuration.Settings) },
            { "zalviro.leo.path", typeof(ZalviRo.LEO.Configuration.Settings) },
            { "zalviro.leo.filepath", typeof(ZalviRo.LEO.Configuration.Settings) },
            { "zalviro.leo.quavevio.receiver.filepath", typeof(ZalviRo.LEO.Configuration.Settings) },
            { "zalviro.alerts.path", typeof(ZalviRo.Alerts.Configuration.Settings) },
            { "zalviro.alerts.filepath", typeof(ZalviRo.Alerts.Configuration.Settings) },
            { "zalviro.report.models.path", typeof(ZalviRo.Report.Models.Configuration.Settings) },
            { "zalviro.renrino.wizard.path", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.vinstall.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.sql.cndbai.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.sql.cndnsi.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.sql.cnddemo.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.sql.cnddesktop.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.quavevio.basexml.path", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.samples.source.path", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.renrino.wizard.sql.cndodata.filepath", typeof(ZalviRo.RENRINO.Wizard.Configuration.Settings) },
            { "zalviro.license.path", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.license.filepath", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.license.xsl.path", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.license.xsl.filepath", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.ssdlicense.filepath", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.ssdlicense.xsl.filepath", typeof(ZalviRo.License.Configuration.Settings) },
            { "zalviro.scheduler.filepath", typeof(ZalviRo.RENRINO.Scheduler.Configuration.Settings) },
            { "zalviro.scheduler.backup.filepath", typeof(ZalviRo.RENRINO.Scheduler.Configuration.Settings) },
            { "zalviro.scheduler.fmtfolder", typeof(ZalviRo.RENRINO.Scheduler.Configuration.Settings) },
            { "zalviro.web.mimemapping.definitionsfilepath", typeof(ZalviRo.Web.Configuration.Settings) },
            { "zalviro.webportal.settings.filepath", typeof(ZalviRo.WebPortal.Configuration.Settings) },
            { "zalviro.webportal.tempfolder", typeof(ZalviRo.WebPortal.Configuration.Settings) },
            { "zalviro.webportal.publicationfolder", typeof(ZalviRo.WebPortal.Configuration.Settings) },
            { "zalviro.webportal.thumbnailsfolder", typeof(ZalviRo.WebPortal.Configuration.Settings) },
            { "zalviro.webportal.pbi.reports.map.filepath", typeof(ZalviRo.WebPortal.Configuration.Settings) },
            { "zalviro.cndodata.settings.filepath", typeof(ZalviRo.MS.OData.Server.Configuration.Settings) },
            { "zalviro.ms.onedrive.tokens.folder", typeof(ZalviRo.MS.OneDrive.Configuration.Settings) },
            { "zalviro.google.drive.tokens.folder", typeof(ZalviRo.Google.Drive.Configuration.Settings) },
            { "zalviro.dropbox.tokens.folder", typeof(ZalviRo.Dropbox.Configuration.Settings) },
            { "zalviro.quavevio.ula.engine.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.ULA.Engine.Configuration.Settings) },
            { "zalviro.quavevio.ula.engine.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.ULA.Engine.Configuration.Settings) },
            { "zalviro.quavevio.ula.engine.configuration.filepath", typeof(ZalviRo.QUAVEVIO.ULA.Engine.Configuration.Settings) },
            { "zalviro.quavevio.ula.engine.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.ULA.Engine.Configuration.Settings) },
            { "zalviro.quavevio.agents.error.storage.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.Error.Configuration.Settings) },
            { "zalviro.quavevio.agents.error.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.Error.Configuration.Settings) },
            { "zalviro.quavevio.agents.error.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.Error.Configuration.Settings) },
            { "zalviro.quavevio.agents.flatfile.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration.Settings) },
            { "zalviro.quavevio.agents.flatfile.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration.Settings) },
            { "zalviro.quavevio.agents.flatfile.log.folder", typeof(ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration.Settings) },
            { "zalviro.quavevio.agents.flatfile.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration.Settings) },
            { "zalviro.quavevio.agents.flatfile.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.FlatFile.Configuration.Settings) },
            { "zalviro.quavevio.agents.syslog.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.Syslog.Configuration.Settings) },
            { "zalviro.quavevio.agents.syslog.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.Syslog.Configuration.Settings) },
            { "zalviro.quavevio.agents.syslog.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.Syslog.Configuration.Settings) },
            { "zalviro.quavevio.agents.syslog.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.Syslog.Configuration.Settings) },
            { "zalviro.quavevio.agents.com.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.COM.Configuration.Settings) },
            { "zalviro.quavevio.agents.com.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.COM.Configuration.Settings) },
            { "zalviro.quavevio.agents.com.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.COM.Configuration.Settings) },
            { "zalviro.quavevio.agents.com.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.COM.Configuration.Settings) },
            { "zalviro.quavevio.agents.lea.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.LEA.Configuration.Settings) },
            { "zalviro.quavevio.agents.lea.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.LEA.Configuration.Settings) },
            { "zalviro.quavevio.agents.lea.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.LEA.Configuration.Settings) },
            { "zalviro.quavevio.agents.lea.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.LEA.Configuration.Settings) },
            { "zalviro.quavevio.agents.wmi.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.wmi.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.wmi.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.wmi.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.remotewmi.client.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.remotewmi.server.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.remotewmi.server.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.remotewmi.client.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.WMI.Configuration.Settings) },
            { "zalviro.quavevio.agents.scheduler.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.Scheduler.Configuration.Settings) },
            { "zalviro.quavevio.agents.scheduler.configuration.folderpath", typeof(ZalviRo.QUAVEVIO.Agents.Scheduler.Configuration.Settings) },
            { "zalviro.quavevio.agents.scheduler.configuration.scriptsfolder", typeof(ZalviRo.QUAVEVIO.Agents.Scheduler.Configuration.Settings) },
            { "zalviro.quavevio.agents.scheduler.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.Scheduler.Configuration.Settings) },
            { "zalviro.quavevio.agents.neacli.configuration.filefolder", typeof(ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration.Settings) },
            { "zalviro.quavevio.agents.neacli.configuration.historyfolder", typeof(ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration.Settings) },
            { "zalviro.quavevio.agents.neacli.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration.Settings) },
            { "zalviro.quavevio.agents.neacli.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration.Settings) },
            { "zalviro.quavevio.agents.neacli.initialization.filepath", typeof(ZalviRo.QUAVEVIO.Agents.NEACLI.Configuration.Settings) },
            { "zalviro.quavevio.ula.actionsinits.rdns.cachefolder", typeof(ZalviRo.QUAVEVIO.ULA.ActionsInits.RDNS.Configuration.Settings) },
            { "zalviro.quavevio.backup.configuration.filepath", typeof(ZalviRo.QUAVEVIO.Backup.Configuration.Settings) },
            { "zalviro.quavevio.logarchive.configuration.filepath", typeof(ZalviRo.QUAVEVIO.LogArchive.Configuration.Settings) },
            { "zalviro.quavevio.logarchive.configuration.encryptedfilepath", typeof(ZalviRo.QUAVEVIO.LogArchive.Configuration.Settings) },
            { "zalviro.quavevio.wizard.basexml.folderpath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.install.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.pack_d7tasks.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.datasetdemo.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.globalviews.sqlserver.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.logerror.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.netreport.sqlserver.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.securedb.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.sqlserver.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sql.local.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.cndnsi.sql.xml.filepath", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            { "zalviro.quavevio.wizard.sample.logs.path", typeof(ZalviRo.QUAVEVIO.Wizard.Configuration.Settings) },
            // END NameSpace -> Type
        };
    }
}
