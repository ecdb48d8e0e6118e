/*
 * Two COM-visible record classes carry DDI data between the driver and its clients. CnDDDIInfos
 * holds a short summary: alias, ID, provider, and the secured and internal flags. CnDDDI holds the
 * full settings, including company, user limit and credentials. Each property passes straight
 * through to its private field with no checks, so a null or out-of-range value comes back
 * unchanged. Objects can be filled through the full constructor, or built empty and then set
 * property by property. The two classes share no state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.Service;
using ZalviRo.Core.Exceptions;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The fixed Guid is the class identity that COM clients register and create by, so changing it
    /// stops existing registrations from finding this class.
    /// </summary>
    [ComVisible(true)]
    [Guid("5404E8CA-0FB4-4C15-8707-1F90C7B5C9FD")]
    public class CnDDDIInfos : ICnDDDIInfos
    {
        #region Fields
        /// <summary>
        /// Fields are touched only through their matching properties, so validation added in a
        /// setter also covers the constructor.
        /// </summary>
        private string _DDIAlias;
        private bool _IsSecured;
        private Int32 _DDIID;
        private string _Provider;
        private bool _IsInternal;
        #endregion Fields

        #region Properties
        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }

        public bool IsSecured
        {
            get { return _IsSecured; }
            set { _IsSecured = value; }
        }

        public Int32 DDIID
        {
            get { return _DDIID; }
            set { _DDIID = value; }
        }

        public string Provider
        {
            get { return _Provider; }
            set { _Provider = value; }
        }

        public Boolean IsInternal
        {
            get { return _IsInternal; }
            set { _IsInternal = value; }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Values are stored in parameter order with no validation; for example, a null provider or
        /// a negative ddiID is kept as given.
        /// </summary>
        public CnDDDIInfos(string ddiAlias, bool isSecured, Int32 ddiID, string provider, bool isInternal)
        {
            DDIAlias = ddiAlias;
            IsSecured = isSecured;
            DDIID = ddiID;
            Provider = provider;
            IsInternal = isInternal;
        }

        /// <summary>
        /// COM needs a public parameterless constructor to create the object; this one leaves
        /// strings null, flags false and DDIID zero.
        /// </summary>
        public CnDDDIInfos()
        { }
        #endregion Constructors

    }
    /// <summary>
    /// The same COM rules apply here as for CnDDDIInfos: a fixed Guid, pass-through properties, and
    /// an empty constructor for creation through COM.
    /// </summary>
    [ComVisible(true)]
    [Guid("B2EB1369-844F-4509-85CD-3602B0E5E218")]
    public class CnDDDI : ICnDDDI
    {
        #region Fields
        private string _DDIAlias;
        private string _DDICompany;
        private bool _AllowDA;
        private bool _Locked;
        private Int32 _NbMaxUser;
        private string _UserID;
        private string _Pwd;
        private bool _UseUniqueIDPwd;
        private bool _PreventUsrChgID;
        private bool _ALWAYSUSEDDP;
        private Int32 _DDIID;
        private bool _bSecured;
        private bool _RunInServerProcess;
        private bool _UseWindowsProcess;
        private bool _bInternal;
        #endregion Fields

        #region Properties
        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }

        public string DDICompany
        {
            get { return _DDICompany; }
            set { _DDICompany = value; }
        }

        public bool AllowDA
        {
            get { return _AllowDA; }
            set { _AllowDA = value; }
        }

        public bool Locked
        {
            get { return _Locked; }
            set { _Locked = value; }
        }

        /// <summary>
        /// No range is enforced, so zero or a negative count is stored and returned as is.
        /// </summary>
        public Int32 NbMaxUser
        {
            get { return _NbMaxUser; }
            set { _NbMaxUser = value; }
        }

        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        public string Pwd
        {
            get { return _Pwd; }
            set { _Pwd = value; }
        }

        public bool UseUniqueIDPwd
        {
            get { return _UseUniqueIDPwd; }
            set { _UseUniqueIDPwd = value; }
        }

        public bool PreventUsrChgID
        {
            get { return _PreventUsrChgID; }
            set { _PreventUsrChgID = value; }
        }

        public bool ALWAYSUSEDDP
        {
            get { return _ALWAYSUSEDDP; }
            set { _ALWAYSUSEDDP = value; }
        }

        public Int32 DDIID
        {
            get { return _DDIID; }
            set { _DDIID = value; }
        }

        public bool bSecured
        {
            get { return _bSecured; }
            set { _bSecured = value; }
        }

        public bool RunInServerProcess
        {
            get { return _RunInServerProcess; }
            set { _RunInServerProcess = value; }
        }

        public bool UseWindowsProcess
        {
            get { return _UseWindowsProcess; }
            set { _UseWindowsProcess = value; }
        }

        public bool bInternal
        {
            get { return _bInternal; }
            set { _bInternal = value; }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Argument order differs from field order: company comes before ddiAlias, and isSecured,
        /// isInternal and alwaysUseDDP are stored in bSecured, bInternal and ALWAYSUSEDDP.
        /// Positional callers must follow this parameter list, not the property list.
        /// </summary>
        public CnDDDI(string company, string ddiAlias, bool allowDA, bool locked, Int32 nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, Int32 ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess, bool isInternal)
        {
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
            bSecured = isSecured;
            RunInServerProcess = runInServerProcess;
            UseWindowsProcess = useWindowsProcess;
            bInternal = isInternal;
        }

        /// <summary>
        /// Every field keeps its default until the caller sets the properties one by one.
        /// </summary>
        public CnDDDI() { }
        #endregion Constructors
    }
}
