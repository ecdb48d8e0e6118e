/*
 * Builds per-request page state from cookie values and an XML list of cultures under App_Data.
 * InitView fills the theme dropdown and a list of specific cultures, each labelled with its short
 * date, short time and a number pattern from BuildNumberFormat. Its selection falls back from the
 * formats cookie to the language cookie. InitializeCulture puts the language cookie's culture on
 * the thread and, when the formats cookie names a buildable culture, swaps in that culture's date
 * and number formats. GetNumberSeparators reads the same XML to collect distinct separator pairs,
 * and Logout clears credentials, releases the license and redirects.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;

using ZalviRo;
using DVBLL;

namespace DVWEB
{
    /*	File Description: A class to store DocuWareInfo used by pages like Login.aspx, that inherits System.Web.UI.Page. */
    public static class DWWebInfo
    {
        /// <summary>Builds a .NET-compatible number format.</summary>
        /// <param name="ci">Culture, i.e. "ja-JP".</param>
        /// <returns>Returns a number format (i.e. #,##0.#####).</returns>
        private static string BuildNumberFormat(CultureInfo ci)
        {
            // The pattern is grown leftwards with Insert(0, …) so the first group size ends up
            // next to the decimal part; for en-US (sizes [3], ",", ".", 2 digits) the result is
            // "###,###.##".
            StringBuilder sb = new StringBuilder();
            int maxGroup = 0;
            // The largest group size is only used when the last group size is 0, in which case
            // twice that many '#' are prepended.
            for (int i = 0; i < ci.NumberFormat.NumberGroupSizes.Length; i++)
            {
                maxGroup = Math.Max(maxGroup, ci.NumberFormat.NumberGroupSizes[i]);
            }

            for (int i = 0; i < ci.NumberFormat.NumberGroupSizes.Length; i++)
            {
                for (int j = 0; j < ci.NumberFormat.NumberGroupSizes[i]; j++)
                {
                    sb.Insert(0, '#');
                }
                // Only the last group gets an extra run of '#' before its separator, so the
                // pattern starts with digits rather than a separator.
                if (i == ci.NumberFormat.NumberGroupSizes.Length - 1)
                {
                    sb.Insert(0, ci.NumberFormat.NumberGroupSeparator);
                    if (ci.NumberFormat.NumberGroupSizes[i] == 0)
                    {
                        for (int j = 0; j < maxGroup * 2; j++)
                            sb.Insert(0, '#');
                    }
                    else
                    {
                        for (int j = 0; j < ci.NumberFormat.NumberGroupSizes[i]; j++)
                            sb.Insert(0, '#');
                    }
                }
                else
                {
                    sb.Insert(0, ci.NumberFormat.NumberGroupSeparator);
                }
            }

            // append decimal format
            sb.Append(ci.NumberFormat.NumberDecimalSeparator);
            // Decimal places are written as optional '#' digits, one per NumberDecimalDigits.
            for (int i = 0; i < ci.NumberFormat.NumberDecimalDigits; i++)
                sb.Append('#');

            return sb.ToString();
        }

        /// <summary>Returns a string containing the full path of the CultureInfoList.xml</summary>
        /// <returns>Returns a string with the full path of CultureInfoList.xml.</returns>
        private static string GetCultureInfoPath(HttpContext httpContext)
        {
            // MapPath turns the app-relative path into a physical file path for XmlDocument.Load.
            return httpContext.Server.MapPath("~/App_Data/CultureInfoList.xml");
        }

		/// <summary>Initializes controls's attributes like ListView's DataSource or ListBox Items.Add() located in the page header or footer.</summary>
		public static void InitView(HttpContext httpContext, DropDownList ddlTheme, ListView lvLanguages, DropDownList ddlLanguageFormats)
		{
			// Clearing first keeps repeated calls from appending duplicate themes.
			ddlTheme.Items.Clear();
			foreach (string sTheme in Global.Themes(true))
			{
				ddlTheme.Items.Add(sTheme);
			}

			// set selected items
			ListItem li = ddlTheme.Items.FindByValue(DWCookie.Theme);
			// A theme cookie that matches no listed theme selects the first entry.
			if (li == null)
				ddlTheme.SelectedIndex = 0;
			else
				ddlTheme.SelectedIndex = ddlTheme.Items.IndexOf(li);

            // language formats 
            ddlLanguageFormats.Items.Clear();

            XmlDocument xd = new XmlDocument();
            xd.Load(DWWebInfo.GetCultureInfoPath(HttpContext.Current));
            // Entries are sorted by their display "value" attribute; a node without "value" or
            // "id" makes .Value throw, which no catch here handles.
            foreach (XmlNode o in xd.SelectNodes("root/CultureInfo").Cast<XmlNode>().OrderBy(o => o.Attributes["value"].Value))
            {
                XmlNode xmlNode = o;
                string sLanguageID = xmlNode.Attributes["id"].Value;

                string sFormats = string.Empty;
                // Ids that CultureInfo rejects land in the catch and are skipped, as are neutral
                // cultures, so only specific cultures are listed.
                try
                {
                    CultureInfo ci = new CultureInfo(sLanguageID);
                    if (ci.IsNeutralCulture)
                        continue;
                    
                    sFormats = ci.DateTimeFormat.ShortDatePattern + " " 
                        + ci.DateTimeFormat.ShortTimePattern + " "
                        + BuildNumberFormat(ci);
                }
                catch
                {
                    continue;
                }

                // The item value is the culture id and the text appends the formats, e.g. an en-US
                // entry ends with "(M/d/yyyy h:mm tt ###,###.##)".
                ddlLanguageFormats.Items.Add(new ListItem(string.Format("{0} ({1})", xmlNode.Attributes["value"].Value, sFormats), sLanguageID));
            }

            li = ddlLanguageFormats.Items.FindByValue(DWCookie.LanguageFormats);
            if (li == null)
                li = ddlLanguageFormats.Items.FindByValue(DWCookie.Language);
            // If neither cookie matches an item, IndexOf returns -1 and the selection is cleared.
            ddlLanguageFormats.SelectedIndex = ddlLanguageFormats.Items.IndexOf(li);
		}
		/// <summary>Initializes DocuWare and Windows user names and groups to store or changes.</summary>
		public static void InitIdentification(HttpContext httpContext, DVUser dvUser, Label labDVUserName, ListBox lbDVGroups, Label labWinUserName, ListBox lbWinGroups, Label labIP, out bool bShowWinInfo)
		{
			// The out flag is set up front so it is false on every path that does not show Windows
			// info, including a null user.
			bShowWinInfo = false;
			if (dvUser != null)
			{
				// put up the Docuware info
				labDVUserName.Text = " " + dvUser.User;
				lbDVGroups.Items.Clear();
				if( dvUser.Groups != null )
					for (int i = 0; i < dvUser.Groups.Length; i++)
					{
						lbDVGroups.Items.Add(dvUser.Groups[i]);
					}
				// List height grows with the item count but stops at 5 rows; an empty list keeps
				// its current Rows value.
				if (lbDVGroups.Items.Count > 0)
					lbDVGroups.Rows = Math.Min(lbDVGroups.Items.Count, 5);

                // Windows name and groups are filled only under Windows authentication and when
                // showing them is not switched off.
                if (Global.DWAuthMode == DVSecurity.AuthMode.Windows)
                {
                    if (!Global.DoNotShowWindowsGroups )
                    {
                        bShowWinInfo = true;
                    
                        labWinUserName.Text = dvUser.WinUser;
                        lbWinGroups.Items.Clear();
                        if (dvUser.WinGroups != null)
                            for (int i = 0; i < dvUser.WinGroups.Length; i++)
                            {
                                lbWinGroups.Items.Add(dvUser.WinGroups[i]);
                            }
                        if (lbWinGroups.Items.Count > 0)
                            lbWinGroups.Rows = Math.Min(lbWinGroups.Items.Count, 5);
                    }
                }
                // being able to split users logged in through a proxy
                labIP.Text = ZalviroUri.GetUserHostAddress(httpContext.Request);
			}
		}
        /// <summary>Initializes the thread's culture.</summary>
        public static void InitializeCulture()
        {
            // The language culture is built outside the try, so a bad Language cookie throws to
            // the caller; only the formats override is guarded.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(DWCookie.Language);
            try
            {
                System.Globalization.CultureInfo ciOverride = new System.Globalization.CultureInfo(DWCookie.LanguageFormats); ;
                // A CultureInfo built by name is writable, so its date and number formats can be
                // replaced while UI strings stay in the language culture.
                ci.DateTimeFormat = ciOverride.DateTimeFormat;
                ci.NumberFormat = ciOverride.NumberFormat;
            }
            catch (System.Exception ex)
            {
                // Sometimes notice that the LanguageFormats field gets cleared.
                // In this case, fall back to defaults for the UI culture.
            }
            // The same object serves as UI culture and formatting culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        }

		#region About NumberFormats and NumberSeparators
        public class NumberSeparators
        {
            public string NumberGroupSeparator { get; set; }
            public string NumberDecimalSeparator { get; set; }

            public NumberSeparators()
            {
            }

            public NumberSeparators(string numberGroupSeparator, string numberDecimalSeparator)
            {
                this.NumberGroupSeparator = numberGroupSeparator;
                this.NumberDecimalSeparator = numberDecimalSeparator;
            }
        }

        /// <summary>
        /// Two pairs are equal only when both separators match exactly.
        /// </summary>
        public class NumberSeparatorsComparer : IEqualityComparer<NumberSeparators>
        {
            public bool Equals(NumberSeparators x, NumberSeparators y)
            {
                return x.NumberGroupSeparator == y.NumberGroupSeparator && x.NumberDecimalSeparator == y.NumberDecimalSeparator;
            }

            public int GetHashCode(NumberSeparators o)
            {
                // The hash joins both strings, e.g. "," and "." hash as ",."; pairs that join to
                // the same text share a hash, but Equals still tells them apart.
                return (o.NumberGroupSeparator + o.NumberDecimalSeparator).GetHashCode();
            }
        }

        /// <summary>Returns valid number separators (for removal when detecting invalid numbers in text columns).</summary>
        /// <returns>Returns List&lt;NumberSeparator&gt; with valid number separators.</returns>
        public static List<NumberSeparators> GetNumberSeparators()
        {
            List<NumberSeparators> result = new List<NumberSeparators>();

            // get the valid number formats
            XmlDocument xd = new XmlDocument();
            xd.Load(DWWebInfo.GetCultureInfoPath(HttpContext.Current));

            foreach (XmlNode o in xd.SelectNodes("root/CultureInfo").Cast<XmlNode>().OrderBy(o => o.Attributes["value"].Value))
            {
                XmlNode xmlNode = o;
                string sLanguageID = xmlNode.Attributes["id"].Value;

                string sFormats = string.Empty;
                try
                {
                    CultureInfo ci = new CultureInfo(sLanguageID);
                    // Neutral cultures are skipped, and ids that fail to build fall into the empty
                    // catch, so only buildable specific cultures contribute.
                    if (ci.IsNeutralCulture)
                        continue;

                    result.Add(new NumberSeparators(ci.NumberFormat.NumberGroupSeparator, ci.NumberFormat.NumberDecimalSeparator));
                }
                catch (Exception ex)
                {
                }
            }

            // Distinct keeps the first pair met in sorted order, so cultures sharing "," and "."
            // (such as en-US and ja-JP) give one entry.
            return result.Distinct(new NumberSeparatorsComparer()).ToList();
        }
		#endregion

		/// <summary>Logout process : reset cookies, sign out, release the user's license and redirect user to Login.aspx.</summary>
		public static void Logout(HttpResponse response)
		{
			// store the user to remove active license, if license tracking is turned on
			string sUser = DWState.DVUser.User;
			// Outside Windows authentication the stored credentials are blanked and the forms
			// ticket removed before the license is released.
			if (Global.DWAuthMode != DVSecurity.AuthMode.Windows)
			{
				DWCookie.UID = string.Empty;
				DWCookie.PWD = string.Empty;
				System.Web.Security.FormsAuthentication.SignOut();
			}
			// remove active license, if license tracking is turned on
			DVLicense.RemoveSecureUserAccessLicense(sUser, ZalviRo.ZalviroUri.GetUserHostAddress(HttpContext.Current.Request));
			// Redirect with true ends the response, so nothing after it runs;
			// Windows-authenticated users go to SessionTimeout.aspx instead of Login.aspx.
			if (Global.DWAuthMode == DVSecurity.AuthMode.Windows)
				response.Redirect("SessionTimeout.aspx", true);
			else
				response.Redirect("Login.aspx", true);
		}

	}
}
