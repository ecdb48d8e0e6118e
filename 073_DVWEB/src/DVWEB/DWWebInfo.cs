using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using System.Globalization;
using System.Threading;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Web.Security;

namespace DVWEB
{
    /// <summary>
    /// Help static class used by the multiple web forms
    /// </summary>
    public static class DWWebInfo
    {
        /// <summary>
        /// Path of the XML file containing all cultures used by DW
        /// </summary>
        /// <param name="httpContext">Web context</param>
        /// <returns></returns>
        static string GetCultureInfoPath(HttpContext httpContext)
        {
            // The culture list file sits in App_Data, which ASP.NET does not serve to browsers;
            // the file is read again on every call and is not cached.
            return httpContext.Server.MapPath("~/App_Data/CultureInfoList.xml");
        }

        /// <summary>
        /// Builds the number format corresponding to the specified culture
        /// </summary>
        /// <param name="ci">Culture for which to create the number format</param>
        /// <returns></returns>
        static string BuildNumberFormat(CultureInfo ci)
        {
            // Builds a display-only pattern of '#' digits, separators and decimals, shown next to
            // each culture name. Groups are inserted right to left, and the last group size is
            // written once more after its separator. For NumberGroupSizes {3} and 2 decimals this
            // gives "###,###.##"; for {3,2} it gives "##,##,###.##".
            StringBuilder sb = new StringBuilder();
            int maxSize = 0;
            for (int i = 0; i < ci.NumberFormat.NumberGroupSizes.Length; i++)
            {
                maxSize = Math.Max(maxSize, ci.NumberFormat.NumberGroupSizes[i]);
            }
            for (int i = 0; i < ci.NumberFormat.NumberGroupSizes.Length; i++)
            {
                for (int j = 0; j < ci.NumberFormat.NumberGroupSizes[i]; j++)
                {
                    sb.Insert(0, '#');
                }
                if (i == ci.NumberFormat.NumberGroupSizes.Length - 1)
                {
                    sb.Insert(0, ci.NumberFormat.NumberGroupSeparator);
                    // A last group size of 0 adds 2 × the largest group size of '#' on the left
                    // instead of repeating that group.
                    if (ci.NumberFormat.NumberGroupSizes[i] == 0)
                    {
                        for (int j = 0; j < maxSize * 2; j++)
                        {
                            sb.Insert(0, '#');
                        }
                    }
                    else
                    {
                        for (int j = 0; j < ci.NumberFormat.NumberGroupSizes[i]; j++)
                        {
                            sb.Insert(0, '#');
                        }
                    }

                }
                else
                {
                    sb.Insert(0, ci.NumberFormat.NumberGroupSeparator);
                }
            }
            sb.Append(ci.NumberFormat.NumberDecimalSeparator);
            for (int j = 0; j < ci.NumberFormat.NumberDecimalDigits; j++)
            {
                sb.Append('#');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Initializes a DW web page
        /// </summary>
        /// <param name="httpContext">Http context</param>
        /// <param name="ddlTheme">DropDownList containing themes</param>
        /// <param name="lvLanguages">ListView that contains the languages</param>
        /// <param name="ddlLanguageFormats">DropDownList that contains the languages and formats</param>
        public static void InitView(HttpContext httpContext, System.Web.UI.WebControls.DropDownList ddlTheme, System.Web.UI.WebControls.ListView lvLanguages, System.Web.UI.WebControls.DropDownList ddlLanguageFormats)
        {
            //Fill themes
            ddlTheme.Items.Clear();
            System.Web.UI.WebControls.ListItem item;
            foreach (string theme in Global.Themes(true))
            {
                ddlTheme.Items.Add(theme);
            }
            // If the theme in the cookie is not in the list, the first theme is selected.
            item = ddlTheme.Items.FindByValue(DWCookie.Theme);
            if (item == null)
            {
                ddlTheme.SelectedIndex = 0;
            }
            else
            {
                ddlTheme.SelectedIndex = ddlTheme.Items.IndexOf(item);
            }

            //Fill languages and formats
            ddlLanguageFormats.Items.Clear();
            XmlDocument doc = new XmlDocument();
            doc.Load(GetCultureInfoPath(System.Web.HttpContext.Current));
            // Every CultureInfo node must have "id" and "value" attributes. The ordering by
            // "value" runs outside the try below, so a node without one makes the whole method
            // throw.
            foreach (XmlNode node in doc.SelectNodes("root/CultureInfo").Cast<XmlNode>().OrderBy(o => o.Attributes["value"].Value))
            {
                string culture = node.Attributes["id"].Value;
                string strFormat = string.Empty;
                // Culture names the system does not recognise are skipped without any message.
                try
                {
                    CultureInfo ci = new CultureInfo(culture);

                    //Ignore neutral cultures
                    if (ci.IsNeutralCulture)
                    {
                        continue;
                    }
                    strFormat = ci.DateTimeFormat.ShortDatePattern + " " + ci.DateTimeFormat.ShortTimePattern + " " + BuildNumberFormat(ci);
                }
                catch
                {
                    continue;
                }
                // The item text is "name (pattern)" and the value is the culture id, which is what
                // the cookie lookups below match against.
                ddlLanguageFormats.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0} ({1})", node.Attributes["value"].Value, strFormat), culture));
            }

            item = ddlLanguageFormats.Items.FindByValue(DWCookie.LanguageFormats);
            if (item == null)
            {
                // Falls back to the Language cookie when the format cookie matches no item.
                item = ddlLanguageFormats.Items.FindByValue(DWCookie.Language);
            }
            // If neither cookie matches, IndexOf(null) returns -1, so no item is explicitly
            // selected.
            ddlLanguageFormats.SelectedIndex = ddlLanguageFormats.Items.IndexOf(item);
        }

        /// <summary>
        /// Initializes a DW web page for identification
        /// </summary>
        /// <param name="httpContext">Http context</param>
        /// <param name="dvUser">DataViewer user</param>
        /// <param name="labDVUserName">Label containing the DataViewer user</param>
        /// <param name="lbDVGroups">ListBox containing the DataViewser groups</param>
        /// <param name="labWinUserName">Label containing the windows user</param>
        /// <param name="lbWinGroups">ListBox containing the Windows groups</param>
        /// <param name="labIP">Label containing the IP address</param>
        /// <param name="bShowWinInfo">Output parameter indicating whether or not windows identification has to be shown</param>
        public static void InitIdentification(HttpContext httpContext, DVBLL.DVUser dvUser, System.Web.UI.WebControls.Label labDVUserName, System.Web.UI.WebControls.ListBox lbDVGroups, System.Web.UI.WebControls.Label labWinUserName, System.Web.UI.WebControls.ListBox lbWinGroups, System.Web.UI.WebControls.Label labIP, out bool bShowWinInfo)
        {
            // An out parameter must be assigned on every path, including when dvUser is null.
            bShowWinInfo = false;

            if (dvUser != null)
            {
                labDVUserName.Text = " " + dvUser.User;
                lbDVGroups.Items.Clear();
                if (dvUser.Groups != null)
                {
                    for (int i = 0; i < dvUser.Groups.Length; i++)
                    {
                        lbDVGroups.Items.Add(dvUser.Groups[i]);
                    }
                }
                // Rows is set only when there are items, because a ListBox rejects a Rows value
                // below 1. The height is capped at 5 rows.
                if (lbDVGroups.Items.Count != 0)
                {
                    lbDVGroups.Rows = Math.Min(lbDVGroups.Items.Count, 5);
                }

                // Windows identity is shown only under ADFS, and only when it is not turned off.
                if (Global.DWAuthMode == DVBLL.DVSecurity.AuthMode.ADFS && !Global.DoNotShowWindowsGroups)
                {
                    bShowWinInfo = true;

                    labWinUserName.Text = dvUser.WinUser;
                    lbWinGroups.Items.Clear();
                    if (dvUser.WinGroups != null)
                    {
                        for (int i = 0; i < dvUser.WinGroups.Length; i++)
                        {
                            lbWinGroups.Items.Add(dvUser.WinGroups[i]);
                        }
                    }
                    if (lbWinGroups.Items.Count != 0)
                    {
                        lbWinGroups.Rows = Math.Min(lbWinGroups.Items.Count, 5);
                    }
                }

                labIP.Text = ZalviRo.ZalviroUri.GetUserHostAddress(httpContext.Request);
            }
        }
        /// <summary>
        /// Initializes culture info regarding the informations contained in the current cookies
        /// </summary>
        public static void InitializeCulture()
        {
            // The Language cookie must hold a valid culture name; this line is outside the try, so
            // a bad value propagates.
            CultureInfo dwCulture = new CultureInfo(DWCookie.Language);
            try
            {
                // Date and number formats are taken from the format culture. If that culture name
                // is invalid, the language's own formats stay in place.
                CultureInfo dwFormat = new CultureInfo(DWCookie.LanguageFormats);
                dwCulture.DateTimeFormat = dwFormat.DateTimeFormat;
                dwCulture.NumberFormat = dwFormat.NumberFormat;
            }
            catch (Exception) { }

            // CurrentUICulture drives resource lookup, and CurrentCulture drives date and number
            // formatting.
            Thread.CurrentThread.CurrentUICulture = dwCulture;
            Thread.CurrentThread.CurrentCulture = dwCulture;
        }

        /// <summary>
        /// Retrieves a list of different number separators
        /// </summary>
        /// <returns></returns>
        public static List<NumberSeparators> GetNumberSeparators()
        {
            List<NumberSeparators> list = new List<NumberSeparators>();
            XmlDocument doc = new XmlDocument();
            doc.Load(GetCultureInfoPath(System.Web.HttpContext.Current));
            foreach (XmlNode node in doc.SelectNodes("root/CultureInfo").Cast<XmlNode>().OrderBy(o => o.Attributes["value"].Value))
            {
                string culture = node.Attributes["id"].Value;
                string strFormat = string.Empty;
                try
                {
                    CultureInfo ci = new CultureInfo(culture);

                    //Ignore neutral cultures
                    if (ci.IsNeutralCulture)
                    {
                        continue;
                    }
                    // Neutral and unknown cultures add nothing, so the list holds only specific
                    // cultures.
                    list.Add(new NumberSeparators(ci.NumberFormat.NumberGroupSeparator, ci.NumberFormat.NumberDecimalSeparator));
                }
                catch { }
            }
            // Cultures sharing the same group and decimal separator pair collapse into one entry.
            return list.Distinct(new NumberSeparatorsComparer()).ToList();
        }

        /// <summary>
        /// Destroys cookies if any have been created
        /// </summary>
        /// <param name="response">Http response</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Nothing is done here")]
        public static void Logout(HttpResponse response)
        {
			//Remove secure user access flag if any
			string user = DWState.DVUser.User;
			// Only non-ADFS sessions hold stored credentials and a forms ticket to clear here.
			if (Global.DWAuthMode != DVBLL.DVSecurity.AuthMode.ADFS)
			{
				DWCookie.UID = string.Empty;
				DWCookie.PWD = string.Empty;

                FormsAuthentication.SignOut();
			}
			// The license is released in both modes. This must come before Redirect, because
			// Redirect with true ends the response and nothing after it runs.
			DVBLL.DVLicense.RemoveSecureUserAccessLicense(user, ZalviRo.ZalviroUri.GetUserHostAddress(HttpContext.Current.Request));

			if (Global.DWAuthMode != DVBLL.DVSecurity.AuthMode.ADFS)
			{
				response.Redirect("Login.aspx", true); //End response
			}
			else
			{
				response.Redirect("SessionTimeout.aspx", true); //End response
			}
		}

        /// <summary>
        /// Store group separator and decimal separator
        /// </summary>
        public class NumberSeparators
        {
            /// <summary>
            /// Group separator (i.e Thousand separator)
            /// </summary>
            public string NumberGroupSeparator { get; set; }
            /// <summary>
            /// Decimal separator
            /// </summary>
            public string NumberDecimalSeparator { get; set; }

            /// <summary>
            /// Empty constructor
            /// </summary>
            public NumberSeparators() { }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="numberGroupSeparator">Group separator (i.e Thousand separator)</param>
            /// <param name="numberDecimalSeparator">Decimal separator</param>
            public NumberSeparators(string numberGroupSeparator, string numberDecimalSeparator)
            {
                this.NumberGroupSeparator = numberGroupSeparator;
                this.NumberDecimalSeparator = numberDecimalSeparator;
            }
        }

        /// <summary>
        /// Comparer implemented to be able to compare two NumberSeparators objects
        /// </summary>
        public class NumberSeparatorsComparer : IEqualityComparer<NumberSeparators>
        {
            /// <summary>
            /// Determines whether two different NumberSeparators are equal
            /// </summary>
            /// <param name="x">NumberSeparators object 1</param>
            /// <param name="y">NumberSeparators object 2</param>
            public bool Equals(NumberSeparators x, NumberSeparators y)
            {
                // Two entries are equal only when both separators match, compared as ordinal
                // strings.
                return x.NumberGroupSeparator == y.NumberGroupSeparator && x.NumberDecimalSeparator == y.NumberDecimalSeparator;
            }

            /// <summary>
            /// Retrieves HashCode of a NumberSeparators object
            /// </summary>
            /// <param name="o">NumberSeparators object</param>
            public int GetHashCode(NumberSeparators o)
            {
                // Concatenation keeps the hash consistent with Equals. Pairs such as (",", ".")
                // and (",.", "") share a hash, and Equals still tells them apart.
                return ((o.NumberGroupSeparator + o.NumberDecimalSeparator).GetHashCode());
            }
        }
    }
}
