/*
 * Holds one DDI record as a COM-visible data object whose fifteen properties are plain get/set
 * pairs over private fields, with no checks or conversions. The full constructor copies its
 * fifteen arguments into those properties. The parameterless one leaves strings null, bools false
 * and ints 0, so a COM client can create an empty instance and fill it through the setters.
 */
using System;

using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Secured DDI definition
    /// </summary>
    [Guid("B2EB1369-844F-4509-85CD-3602B0E5E218")]
    [ComVisible(true)]
    public class CnDDDI : ICnDDDI
    {
        private string _DDIAlias;
        /// <summary>
        /// DDI alias
        /// </summary>
        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }

        private string _DDICompany;
        /// <summary>
        /// DDI company
        /// </summary>
        public string DDICompany
        {
            get { return _DDICompany; }
            set { _DDICompany = value; }
        }

        private bool _AllowDA;
        /// <summary>
        /// Is DA allowed for this DDI?
        /// </summary>
        public bool AllowDA
        {
            get { return _AllowDA; }
            set { _AllowDA = value; }
        }

        private bool _Locked;
        public bool Locked
        {
            get { return _Locked; }
            set { _Locked = value; }
        }

        /// <summary>
        /// Any int is stored as given; zero or negative values are not rejected here.
        /// </summary>
        private int _NbMaxUser;
        public int NbMaxUser
        {
            get { return _NbMaxUser; }
            set { _NbMaxUser = value; }
        }

        private string _UserID;
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        /// <summary>
        /// Holds whatever string the caller passes, including null; the getter returns that same
        /// reference.
        /// </summary>
        private string _Pwd;
        public string Pwd
        {
            get { return _Pwd; }
            set { _Pwd = value; }
        }

        private bool _UseUniqueIDPwd;
        public bool UseUniqueIDPwd
        {
            get { return _UseUniqueIDPwd; }
            set { _UseUniqueIDPwd = value; }
        }

        private bool _PreventUsrChgID;
        public bool PreventUsrChgID
        {
            get { return _PreventUsrChgID; }
            set { _PreventUsrChgID = value; }
        }

        private bool _ALWAYSUSEDDP;
        public bool ALWAYSUSEDDP
        {
            get { return _ALWAYSUSEDDP; }
            set { _ALWAYSUSEDDP = value; }
        }

        private int _DDIID;
        public int DDIID
        {
            get { return _DDIID; }
            set { _DDIID = value; }
        }

        /// <summary>
        /// The constructor fills this from its isSecured argument, so the property and parameter
        /// names differ.
        /// </summary>
        private bool _bSecured;
        public bool bSecured
        {
            get { return _bSecured; }
            set { _bSecured = value; }
        }

        private bool _RunInServerProcess;
        public bool RunInServerProcess
        {
            get { return _RunInServerProcess; }
            set { _RunInServerProcess = value; }
        }

        private bool _UseWindowsProcess;
        public bool UseWindowsProcess
        {
            get { return _UseWindowsProcess; }
            set { _UseWindowsProcess = value; }
        }

        private bool _bInternal;
        public bool bInternal
        {
            get { return _bInternal; }
            set { _bInternal = value; }
        }

        /// <summary>
        /// The parameter order must match the calls in ZalviroDDIsManagement. Swapping adjacent
        /// bools would not cause a compile error and would silently move flags to the wrong fields.
        /// </summary>
        public CnDDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess, bool isInternal)
        {
            // Arguments arrive as company then alias, the reverse of the property declaration
            // order; the assignments follow the argument list, so a caller passing alias first
            // would store each value in the other property.
            DDICompany = company;
            DDIAlias = ddiAlias;

            AllowDA = allowDA;
            Locked = locked;

            NbMaxUser = nbMaxUser;

            UserID = userID;
            Pwd = pwd;

            UseUniqueIDPwd = useUniqueIDPwd;
            PreventUsrChgID = preventUsrChgID;

            ALWAYSUSEDDP = alwaysUseDDP;

            DDIID = ddiid;

            // isSecured and isInternal map to bSecured and bInternal; like every other assignment
            // here, the value goes through the property setter, which only stores it.
            bSecured = isSecured;

            RunInServerProcess = runInServerProcess;
            UseWindowsProcess = useWindowsProcess;

            bInternal = isInternal;
        }

        /// <summary>
        /// COM creation of this class through its Guid needs a public parameterless constructor;
        /// fields keep their defaults until set.
        /// </summary>
        public CnDDDI()
        { 
        }

    }
}
