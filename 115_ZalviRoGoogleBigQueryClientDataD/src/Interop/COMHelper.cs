using System;
using System.Runtime.InteropServices;
using ZalviRo.Google.BigQuery;
using ZalviRo.Google.BigQuery.InfraStructure;
using System.Security;
using System.Security.Principal;
using ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config;
using ZalviRo.Google.UI;
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery.Schema;
using ZalviRo.dordelix.Strings;
using System.Windows.Forms;
using System.Diagnostics;
using ZalviRo.dordelix.Gui.Misc;
namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Interop {
    /// <summary>
    /// The purpose of this class is to be added in InfraStructure layer as COM component, in order to allow the setup program to request the generation of a refresh token
    /// and so to prevent that the map protocol opens a browser window asking to the user to authenticate with his google account and grant authorization.
    /// We can not directly call the C# methods because requesting an interactive refresh token generation would cause，in case the requester is an executable setup running
    /// as sysadmin, the display of a C# form in session 0.
    /// Instead, the setup has to call this COM component, that is accessing to registry information that is under HKEY_CURRENT_USER, that is visible from sysadmin, and then this COM component can request the
    /// generation of the refresh token, and proper window display.
    /// 
    /// </summary>
    [ComVisible(true), Guid("09102864-B174-4E40-BD83-3580794A21D0"), ComDefaultInterface(typeof(IComHelper))]
    public class ComHelper : IComHelper {
        /// <summary>
        /// Caption shared by every message box this helper shows.
        /// </summary>
        private const string title = "ZalviRo BigQuery";
        public void GenerateRefreshToken(IntPtr hwnd, string configurationName, bool generateForExportServiceAndLocalSystemToo) {
            InternalGenerateRefreshToken(hwnd, configurationName, generateForExportServiceAndLocalSystemToo);
        }

        public void DeleteRefreshToken(IntPtr hwnd, String configurationName, bool deleteForExportServiceAndLocalSystemToo) {
            InternalDeleteRefreshToken(hwnd, configurationName, deleteForExportServiceAndLocalSystemToo);
        }

        /// <summary>
        /// this is just to avoid a compilation bug in my InnoSetup distribution pack that does not use mscorlib4 and so casting from object to IntPtr fails
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="configurationName"></param>
        /// <param name="generateForExportServiceAndLocalSystemToo"></param>
        public void GenerateRefreshTokenAutomation(object hwnd, string configurationName, bool generateForExportServiceAndLocalSystemToo) {
            // Convert.ChangeType accepts a boxed int or long from an automation caller and widens
            // it to long. A value that cannot convert throws. In a 32-bit process, IntPtr(long)
            // throws OverflowException if the value is outside the int range.
            InternalGenerateRefreshToken(new IntPtr(((long)Convert.ChangeType(hwnd, typeof(long)))), configurationName, generateForExportServiceAndLocalSystemToo);
        }

        /// <summary>
        /// this is just to avoid a compilation bug in my InnoSetup distribution pack that does not use mscorlib4 and so casting from object to IntPtr fails
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="configurationName"></param>
        /// <param name="deleteForExportServiceAndLocalSystemToo"></param>
        public void DeleteRefreshTokenAutomation(object hwnd, String configurationName, bool deleteForExportServiceAndLocalSystemToo) {
            InternalDeleteRefreshToken(new IntPtr(((long)Convert.ChangeType(hwnd, typeof(long)))), configurationName, deleteForExportServiceAndLocalSystemToo);
        }


        /// <summary>
        /// The current user's stored token is deleted first, so the authorization below starts
        /// without one.
        /// </summary>
        private static void InternalGenerateRefreshToken(IntPtr hwnd, string configurationName, bool generateForExportServiceAndLocalSystemToo) {
            var ah = new AuthorizationHelperWithRefreshTokenManagement(null, configurationName, null);
            ah.DeleteRefreshToken();
            IAuthorizationCodeProvider ac = null;
            IAskAuthorizationCodeToUser askAuthorizationCodeToUserHandler = null;
            ac = new AuthorizationCodeProvider();
            askAuthorizationCodeToUserHandler = new AskAuthorizationCodeToUserWithDialogBox();
            ac = new AuthorizationHelperWithRefreshTokenManagement(ac, configurationName);
            // Fetching the project list is the first request made with the new provider. The token
            // copied below is read only after it.
            var bq = BQServiceProvider.GetBQService(null, "YOUR_CLIENT_ID.apps.googleusercontent.com", "YOUR_CLIENT_SECRET".ToSecureString(false), askAuthorizationCodeToUserHandler, ac);
            // Int32.MaxValue as the limit puts no practical cap on how many projects are returned.
            ProjectsDatatable projects = bq.GetProjects(Int32.MaxValue);
            bool reloadProjects = false;

            // Copies the same refresh token to the upload service account's SID and to LocalSystem
            // (S-1-5-18), so those accounts use this user's authorization.
            if (generateForExportServiceAndLocalSystemToo) {
                var rt = ZalviRo.Google.InfraStructure.AuthorizationHelperWithRefreshTokenManagement.GetRefreshToken(configurationName);

                var user = ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config.View.GetZalviRoBigqueryUploadServiceUserSID();
                ah.SetRefreshToken(rt, user);

                user = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).ToString();
                ah.SetRefreshToken(rt, user);
            }

            // Repeats while the project list must be fetched again. It ends once a project is
            // saved. A cancel throws CanceledByUserException, and the tokens stored above stay in
            // place.
            do {
                var owner = new HWNDWrapper(hwnd);
                //verify that projects exist, in case does not exist, open the default browser showing the google console web page
                if (projects.Rows.Count == 0) {
                    //ask if we want to opend the google console to create a project
                    if (MessageBox.Show(owner, "It is required to create at least one BigQuery project in order to use the BigQuery Data Source." + "\n" + "Do you want to open the Google Cloud Console in order to do it?", ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Interop.ComHelper.title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                        // Opens the console in the default browser. After the user confirms with
                        // OK, the list is fetched again at the end of the loop.
                        Process.Start("https://cloud.google.com/console");
                        if (MessageBox.Show(owner, "Please press OK after a project has been created.", title, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                            throw new CanceledByUserException();
                        reloadProjects = true;
                    }
                    else
                        throw new CanceledByUserException();
                }
                else {
                    // Reset so that a confirmed choice ends the loop.
                    reloadProjects = false;
                    //show the form for selecting the projects
                    FormSelectProject f = new FormSelectProject(projects);
                    if (f.ShowDialog(owner) == DialogResult.OK) {
                        //update the config file with the selected project
                        var x = new ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.Config(configurationName);
                        x.ProjectId = f.SelectedProject;
                        x.WriteConfig(configurationName);
                    }
                    else {
                        if (MessageBox.Show(owner, "A project id must be selected.", title, MessageBoxButtons.RetryCancel, MessageBoxIcon.Asterisk) == DialogResult.Retry) {
                            reloadProjects = true;
                        }
                        else
                            throw new CanceledByUserException();
                    }
                }
                if (reloadProjects) {
                    projects = bq.GetProjects(Int32.MaxValue);
                }
            } while (reloadProjects);
        }

        /// <summary>
        /// Reverse of the generate path: removes the current user's token and, if asked, the
        /// service account's and LocalSystem's. No window is shown.
        /// </summary>
        private static void InternalDeleteRefreshToken(IntPtr hwnd, String configurationName, bool deleteForExportServiceAndLocalSystemToo) {
            var ah = new AuthorizationHelperWithRefreshTokenManagement(null, configurationName, null);
            ah.DeleteRefreshToken();

            if (deleteForExportServiceAndLocalSystemToo) {
                var user = ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config.View.GetZalviRoBigqueryUploadServiceUserSID();
                ah.DeleteRefreshToken(user);

                user = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).ToString();
                ah.DeleteRefreshToken(user);
            }
        }
    }
}
