/*
 * Applies edits from the configuration UI to an IModel, normalizing each value first. Strings are
 * trimmed, lists are filtered, sorted and de-duplicated, and a certificate path must name an
 * existing file. Several setters skip the write when the value is unchanged. Each method returns
 * null, except the two list setters, which return a wrapper around the list actually stored so the
 * caller can show the cleaned values. The project id and the extra project ids are kept apart from
 * both sides: setting the project id removes it from the extras, and setting the extras drops the
 * current project id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using ZalviRo.Google.UI;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.Strings;
using ZalviRo.Google.BigQuery.Schema;
using System.Windows.Forms;
using ZalviRo.dordelix.Collections;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config {
    public class Controller : IController {
        IModel model;

        public Controller(IModel model) {
            this.model = model;
        }

        #region IController Members

        public object SetConnectionString(string connectionString) {
            //we do not use nor set this property
            return null;
        }

        public object SaveConfig() {
            model.SaveConfig();
            return null;
        }

        public object SetProjectId(string s) {
            s = s.Trim();
            // The comparison uses the trimmed value, so re-entering the same id with surrounding
            // spaces changes nothing.
            if (s != model.ProjectId) {
                model.ProjectId = s;
                //if the project id is in the extra projects list, we remove it
                if (model.ExtraProjectIds.Contains(s)) {
                    // The list is copied, edited and assigned back, so the change goes through the
                    // model's ExtraProjectIds setter.
                    var v = model.ExtraProjectIds.ToList();
                    v.Remove(s);
                    model.ExtraProjectIds = v;
                }
            }
            return null;
        }

        /// <summary>
        /// Example with ProjectId "p": ["a", " a ", "", "p"] loses "" and "p" in the filter. Both
        /// remaining entries trim to "a", and Distinct leaves ["a"].
        /// </summary>
        public object SetExtraProjectIds(IList<string> extraProjectIds) {
            //clear not needed strings
            var l = extraProjectIds.Where(data => (!String.IsNullOrEmpty(data.Trim()) && data.Trim() != model.ProjectId)).OrderBy(data => data).Select(data => data.Trim()).Distinct().ToList();
            // savedValues is the filtered list l itself, the value of the assignment expression,
            // not a re-read of the model property.
            var savedValues = model.ExtraProjectIds = l;
            return new IListROImpl<string>(savedValues);
        }

        public object SetCertificateFilePath(string s) {
            if (s != model.CertificateFilePath) {
                s = s.Trim();
                // An empty or whitespace-only path is accepted and clears the setting. A non-empty
                // path that does not exist throws before the model is touched.
                if (!String.IsNullOrEmpty(s) && !File.Exists(s)) {
                   throw new FileNotFoundException( s);
                }
                
                model.CertificateFilePath = s;
            }
            return null;
        }

        public object SetDefaultEmail(string s) {
            model.DefaultEmail = s;
            return null;
        }

        public object SetDefaultPass(SecureString s) {
            var comp = new SecureStringComparer();
            // Only a difference reported by SecureStringComparer leads to an assignment, so an
            // unchanged password leaves the model untouched.
            if (comp.Compare(s, model.DefaultPass) != 0) {
                model.DefaultPass = s;
            }
            return null;
        }

        public object SetClientId(string s) {
            if (s != model.ClientId) {
                model.ClientId = s;
            }
            return null;
        }

        public object SetClientSecret(SecureString s) {
            var comp = new SecureStringComparer();
            if (comp.Compare(s, model.ClientSecret) != 0) {
                model.ClientSecret = s;
            }
            return null;
        }


        public object SetGuiEnabledProcesses(IList<string> guiEnabledProcesses) {
            //clear not needed strings
            var l = guiEnabledProcesses.Where(data => (!String.IsNullOrEmpty(data.Trim()))).OrderBy(data => data).Select(data => data.Trim()).Distinct().ToList();
            var savedValues = model.GuiEnabledProcesses = l;
            return new IListROImpl<string>(savedValues);
        }

        public object SetEnableRefreshToken(bool b) {
            // The model stores the inverse flag, so enabling refresh tokens writes
            // DisableRefreshToken = false.
            model.DisableRefreshToken = !b;
            return null;
        }

        public object SetUseDefaultWebBrowserForGuiAuthorization(bool b) {
            model.UseDefaultWebBrowserForGuiAuthorization = b;
            return null;
        }

        public object SetAlwaysGetTableDetails(bool b) {
            model.AlwaysGetTableDetails = b;
            return null;
        }

        public object SetUseUserAndPasswordAsProjectIdAndRefreshToken(bool b) {
            model.UseUserAndPasswordAsProjectIdAndRefreshToken = b;
            return null;
        }

        #endregion


    }
}
