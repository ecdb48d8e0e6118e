using System;
using System.Text.RegularExpressions;
using System.Linq;
using ZalviRo.dordelix.Diagnostics;
using ZalviRo.Data;

namespace ZalviRo.Data.Ddi.IDdi.OleDb
{
    /// <summary>
    /// Keeps a connection string together with its parsed User ID and Password values and where
    /// they start. Every change goes through CurrentConnectionString, so the three always agree.
    /// </summary>
    public class ConnectionStringParser
    {
        #region private members

        /// <summary>
        /// Chooses which key replaceElement edits. The values start at 1, so
        /// default(replaceElementEnum) is neither key.
        /// </summary>
        private enum replaceElementEnum
        {
            User = 1,
            Pass = 2
        }

        private string currentConnectionString;
        private string currentUser;
        private string currentPassword;
        private Regex useridParser = new Regex(@"(?:(?:(?:[;]|^)[ ]*))(?:[u|U][s|S][e|E][r|R][ ][i|I][d|D]=((?:[^"";][^;]*)|(?:[""](?:[^""]|(?:""""))*[""])|)(?:[;]?|$))");
        private Regex passwordParser = new Regex(@"(?:(?:(?:[;]|^)[ ]*))(?:[p|P][a|A][s|S][s|S][w|W][o|O][r|R][d|D]=((?:[^"";][^;]*)|(?:[""](?:[^""]|(?:""""))*[""])|)(?:[;]?|$))");
        /// <summary>
        /// -1 means the key is absent, which matches a null currentUser or currentPassword.
        /// </summary>
        private int indexUser = -1;
        private int indexPass = -1;
        #endregion

        #region constructors
        public ConnectionStringParser()
        {
        }

        public ConnectionStringParser(string connectionString)
        {
            CurrentConnectionString = connectionString;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Gets / Sets the current Connectionstring.
        /// If changed, the new strings is parsed.
        /// </summary>
        public string CurrentConnectionString 
        {
            get 
            {
                return this.currentConnectionString;
            }

            set
            {
                this.currentConnectionString = value;
                // Both keys are parsed again on every assignment. After text is inserted or
                // replaced, the stored indexes shift with it and never go stale.
                this.currentUser = extractUserIDFromConnectionString(this.currentConnectionString, out this.indexUser);
                this.currentPassword = extractPasswordFromConnectionString(this.currentConnectionString, out this.indexPass);
            }
        }

        /// <summary>
        /// Gets / Sets the user.
        /// If changed, the new string is built.
        /// </summary>
        public string CurrentUser
        {
            get
            {
                return this.currentUser;
            }

            set
            {
                // Setting a user adds a User ID key when none exists. Setting null or empty leaves
                // the key with an empty value.
                this.CurrentConnectionString = this.replaceElement(replaceElementEnum.User, value, true);
            }
        }

        /// <summary>
        /// Gets / Sets the password.
        /// If changed, the new string is built.
        /// </summary>
        public string CurrentPassword
        {
            get
            {
                return this.currentPassword;
            }

            set
            {
                this.CurrentConnectionString = this.replaceElement(replaceElementEnum.Pass, value, true);
            }
        }

        /// <summary>
        /// Checks if the connection string has the parameter User ID.
        /// </summary>
        public bool UserParameterIsInConnectionString
        {
          get
          {
             // Null means the key is missing. A key with an empty value still counts as present.
             return this.currentUser != null;
          }
        }

        /// <summary>
        /// Checks if the connection string has the parameter Password.
        /// </summary>
        public bool PasswordParameterIsInConnectionString
        {
            get
            {
                return this.currentPassword != null;
            }
        }

        /// <summary>
        /// Uses a user value instead of the one in the connection string. (Already set connection string is not changed.)
        /// </summary>
        /// <param name="user">Alternative user.</param>
        /// <returns>Same connection string but with user.</returns>
        public string UsingUser(string user)
        {
           // The result is returned only; the stored string is left alone unless the key had to be
           // added, because adding goes through CurrentConnectionString.
           return this.replaceElement(replaceElementEnum.User, user, true);
        }

        /// <summary>
        /// Uses a password value instead of the one in the connection string. (Already set connection string is not changed.)
        /// </summary>
        /// <param name="pass">Alternative password.</param>
        /// <returns>Same connection string but with password.</returns>
        public string UsingPass(string pass)
        {
            return this.replaceElement(replaceElementEnum.Pass, pass, true);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Replaces an element (user or password) in the current connection string.
        /// If the new value is null or String.Empty, the element gets an empty value.
        /// If the element is not present, but it should, and addIfNotPresent is true, it is added.
        /// If the element is not present and addIfNotPresent is false, the same connection string is returned.
        /// </summary>
        /// <param name="what">User or password.</param>
        /// <param name="s">new value.</param>
        /// <param name="addIfNotPresent">true, if element should be added with a dummy value if not present.</param>
        /// <returns></returns>
        private string replaceElement(replaceElementEnum what, string s, bool addIfNotPresent)
        {
            // Values holding a quote or ';' are quoted first, so they cannot end the value early
            // or start a new key.
            if (s != null && (s.Contains('"') || s.Contains(';')))
            {
                s = ZalviRo.Data.Helper.QuoteString(s, "\"");
            }

            // variables to store the found values.
            int index = -1;
            string currentValue = null;
            switch (what)
            {
                case replaceElementEnum.User:
                    currentValue = this.currentUser;
                    index = this.indexUser;
                    break;
                case replaceElementEnum.Pass:
                    currentValue = this.currentPassword;
                    index = this.indexPass;
                    break;
                default:
                    // Only reached for values outside the enum; the string comes back unchanged.
                    return this.currentConnectionString;
            }

            if (s == null)
            {
                s = string.Empty;
            }

            if (currentValue == null)
            {
                // user or pass not present. Add it with an dummy value.
                if (!addIfNotPresent)
                {
                    return this.currentConnectionString;
                }
                else
                {
                    // The placeholder "X" is inserted, and the string is parsed again to get a
                    // real index. The splice below then swaps the one-character value for s, like
                    // any existing value.
                    currentValue = "X";
                    switch (what)
                    {
                        case replaceElementEnum.User:
                            // Prepending shifts any Password index, but the setter parses both
                            // keys again, so indexPass stays right.
                            this.CurrentConnectionString = "User ID=" + currentValue + "; " + this.currentConnectionString;
                            index = this.indexUser;
                            break;
                        case replaceElementEnum.Pass:
                            this.CurrentConnectionString = "Password=" + currentValue + "; " + this.currentConnectionString;
                            index = this.indexPass;
                            break;
                    }
                }
            }

            // Splices by position. Example: "User ID=bob; Data Source=x" has index 8 and currentValue "bob";
            // with s "alice" it gives "User ID=alice; Data Source=x".
            return this.currentConnectionString.Substring(0, index) + s + this.currentConnectionString.Substring(index + currentValue.Length);
        }

        /// <summary>
        /// Extracts user and password from the given connection string. If no user is present UserId is set to null.
        /// Same if no password is present, the value is set to null.
        /// </summary>
        /// <param name="parser">Regex Object.</param>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="index">Output parameter. Index of the first letter of value in the connection string. If value is null set to -1</param>
        /// <returns>value of the element that is searched.</returns>
        private string extractFromConnectionString(Regex parser, string connectionString, out int index)
        {
            Match match = parser.Match(connectionString);
            // A failed Match still reports two groups, but group 1 then has no captures. The
            // Captures check below is what turns "no match" into null.
            int groupsCount = match.Groups.Count;
            if (groupsCount >= 2)
            {

                 // Group 1 is the value only, without the key or a trailing ';'. A quoted value
                 // keeps its quotes.
                 Group group = match.Groups[1];

                 if (group != null && group.Captures != null && group.Captures.Count >= 1)
                 {
                     Capture capture = group.Captures[0];

                     if (capture != null)
                     {
                         // Only the first occurrence is used. A key that appears twice is edited
                         // only at its first place.
                         index = capture.Index;
                         return capture.Value;
                     }
                 }
            }

            index = -1;
            return null;
        }

        /// <summary>
        /// Extracts user and password from the given connection string. If no user is present UserId is set to null.
        /// Same if no password is present, the value is set to null.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>User or null.</returns>
        private string extractUserIDFromConnectionString(string connectionString, out int index)
        {
            return extractFromConnectionString(this.useridParser, connectionString, out index);
        }

        /// <summary>
        /// Extracts user and password from the given connection string. If no user is present UserId is set to null.
        /// Same if no password is present, the value is set to null.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>Password or null.</returns>
        private string extractPasswordFromConnectionString(string connectionString, out int index)
        {
            return extractFromConnectionString(this.passwordParser, connectionString, out index);
        }
        #endregion

    }
}
