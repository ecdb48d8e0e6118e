/*
 * Read-only view of one named configuration, with a change event. ConfigurationName and
 * DisplayCertificateTabInConfig have no setters in IModel, so code holding either interface cannot
 * change them.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config
{
    public interface IModelRO : ICloneable
    {
        #region Properties

        string ConfigurationName { get; }

        /// <summary>
        /// Subscribers receive the sender and a ModelEventArgs through the delegate declared at the
        /// bottom of this file.
        /// </summary>
        event ModelEventsHandlerDelegate ModelEventsHandler;

        bool DisplayCertificateTabInConfig { get; }

        string ProjectId { get; }
        IList<string> ExtraProjectIds { get; }
        string CertificateFilePath { get; }
        string DefaultEmail { get; }
        SecureString DefaultPass { get; }
        string ClientId { get; }
        SecureString ClientSecret { get; }
        IList<string> GuiEnabledProcesses { get; }
        bool DisableRefreshToken { get; }
        bool UseDefaultWebBrowserForGuiAuthorization { get; }
        bool AlwaysGetTableDetails { get; }

        bool UseUserAndPasswordAsProjectIdAndRefreshToken { get; }
        #endregion

    }

    /// <summary>
    /// Signature of handlers attached to ModelEventsHandler.
    /// </summary>
    public delegate void ModelEventsHandlerDelegate(object sender, ModelEventArgs args);
}
