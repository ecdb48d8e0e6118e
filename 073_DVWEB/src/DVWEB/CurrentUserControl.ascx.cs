 /*
  * Shows who is signed in. On every load it copies the current user's name and authentication
  * details into a CViewData, which the markup can render through ToString. If reading the user
  * state throws, the name becomes "N/A" and the details keep their defaults.
  */
 namespace DVWEB
{
    using System;

    public partial class CurrentUserControl : System.Web.UI.UserControl
    {
        private CViewData viewData = new CViewData();

        protected CViewData ViewData
        {
            get
            {
                return this.viewData;
            }
        }

        public string CssClass
        {
            get ;
            set;
        }

        protected void Page_Load(object s, EventArgs e)
        {
            DVBLL.DVSecurity.AuthMode authMode;
            string authenticationType;
            bool isKerberos;

            // Runs on postbacks too, so the shown user follows the current session state.
            this.viewData.UserName = this.getCurrentUser(out authMode, out authenticationType, out isKerberos);
            this.viewData.AuthMode = authMode;
            this.viewData.AuthenticationType = authenticationType;
            this.viewData.IsKerberos = isKerberos;
        }

        private string getCurrentUser(out DVBLL.DVSecurity.AuthMode authMode, out string authenticationType, out bool isKerberos)
        {
            // Defaults are set before the try so every out parameter is assigned even when reading
            // the user throws: Windows mode, no type, not Kerberos.
            authMode = DVBLL.DVSecurity.AuthMode.Windows;
            authenticationType = null;
            isKerberos = false;

            try
            {
                var objDVUser = DWState.DVUser;
                
                authMode = objDVUser.AuthMode;
                authenticationType = objDVUser.AuthenticationType;
                isKerberos = objDVUser.IsKerberos;

                return objDVUser.User;
            }
            catch (Exception)
            {
                return "N/A";
            }
        }

        public class CViewData
        {
            public string UserName
            {
                get;
                set;
            }

            public DVBLL.DVSecurity.AuthMode AuthMode
            {
                get;
                set;
            }

            public string AuthenticationType
            {
                get;
                set;
            }

            public bool IsKerberos
            {
                get;
                set;
            }

            /// <summary>
            /// Builds the display text; with authentication info enabled it appends the mode, the
            /// type when not blank, and for Kerberos mode whether Kerberos or NTLM was used.
            /// Example: UserName bob, mode Kerberos, type Negotiate, IsKerberos false gives "bob,
            /// Kerberos, Negotiate, NTLM".
            /// </summary>
            public override string ToString()
            {
                var newUserName = this.UserName;

                if (Global.ShowAuthenticationInfoInCurrentUserControl)
                {
                    newUserName += ", ";
                    newUserName += this.AuthMode.ToString();

                    if (!string.IsNullOrWhiteSpace(this.AuthenticationType))
                    {
                        newUserName += ", " + this.AuthenticationType;
                    }
                    if (this.AuthMode == DVBLL.DVSecurity.AuthMode.Kerberos)
                    {
                        newUserName += ", ";
                        if (this.IsKerberos) { newUserName += "Kerberos"; } else { newUserName += "NTLM"; }
                    }
                }
                return newUserName;
            }
        }
    }
}
