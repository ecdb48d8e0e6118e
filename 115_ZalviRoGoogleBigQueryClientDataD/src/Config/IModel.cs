/*
 * Writable view of the configuration model. Each property is redeclared with new, which adds a
 * setter over the getter-only member of IModelRO. SaveConfig is added here and nowhere in the
 * read-only view.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config
{
    public interface IModel : IModelRO,ICloneable
    {
        /// <summary>
        /// Because of new, a single public get/set property in an implementing class satisfies both
        /// this member and the IModelRO getter.
        /// </summary>
        new string ProjectId { get; set; }
        new IList<string> ExtraProjectIds { get; set; }
        new string CertificateFilePath { get; set; }
        new string DefaultEmail { get; set; }
        new SecureString DefaultPass { get; set; }
        new string ClientId { get; set; }
        new SecureString ClientSecret { get; set; }
        new IList<string> GuiEnabledProcesses { get; set; }
        new bool DisableRefreshToken { get; set; }
        new bool UseDefaultWebBrowserForGuiAuthorization { get; set; }
        new bool AlwaysGetTableDetails { get; set; }
        new bool UseUserAndPasswordAsProjectIdAndRefreshToken { get; set; }
        void SaveConfig();
    }
}
