/*
 * Shows a test page: when a bearer token arrives in the Authorization header or query string, it
 * runs as the Windows user bound to that token and lists what the local SQL Server reports for
 * that connection. GotAccessToken becomes 1 only when a token was found and stays 0 otherwise.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using ZalviRo.Core.Strings;
using DVBLL.OAuth2.Api;

namespace DVWEB.oauth2
{
    public class TestAfterLogin : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.GridView GridView1;

        public int GotAccessToken { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var context = this.Context;
            var request = Request;

            var bearer = ZalviRo.Web.Extensions.GetSecureBearerFromAuthorizationHeaderOrQueryString(request, true);
            if (bearer != null)
            {
                GotAccessToken = 1;
                // Everything in this block runs under the impersonated identity, so the
                // integrated-security connection below logs in as that user; disposing the context
                // ends the impersonation.
                using (var impersonationContext = ImpersonateHelpers.Impersonate(context, bearer))
                {
                    var windowsUsername = context.User.Identity.Name;

                    var sqlBuilder = new SqlConnectionStringBuilder();
                    // "." names the default SQL Server instance on the local machine.
                    sqlBuilder.DataSource = ".";
                    sqlBuilder.IntegratedSecurity = true;

                    using (SqlConnection sqlConnection = new SqlConnection(sqlBuilder.ToString()))
                    {
                        sqlConnection.Open();

                        // Returns the login, workstation, database user, server name, an accented
                        // literal that shows whether such characters survive the round trip, and
                        // the current time.
                        var sqlSelect = @"SELECT SUSER_SNAME() as WindowsUser, 
	HOST_NAME() as WorkStation, 
	user as SQLUser,@@SERVERNAME as Server,
	'Äcçéntûè' as Accentuated,
    current_timestamp
	/*,(SELECT auth_scheme FROM master.sys.dm_exec_connections WHERE session_id = @@spid) as AuthScheme*/
";

                        using (SqlCommand sqlCommand = sqlConnection.CreateCommand())
                        {
                            sqlCommand.CommandText = sqlSelect;
                            SqlDataReader dataReader = sqlCommand.ExecuteReader();

                            GridView1.DataSource = dataReader;
                            GridView1.DataBind();
                        }
                    }
                }
            }
        }
    }
}
