using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// CnDDDI - Driver Administration Interface for WCF SERVER
    /// </summary>
    public struct CnDDDI_wcf
    {
        /// <summary>
        /// DDI Name alias
        /// </summary>
        [DataMember]
        public String DDIAlias;

        /// <summary>
        /// company name
        /// </summary>
        [DataMember]
        public String DDICompany;

        [DataMember]
        public bool AllowDA;

        [DataMember]
        public bool Locked;

        [DataMember]
        public int NbMaxUser;

        /// <summary>
        /// UserID and Pwd are plain strings. Pwd is not a SecureString, so it is serialized and
        /// held as ordinary text.
        /// </summary>
        [DataMember]
        public String UserID;

        [DataMember]
        public String Pwd;

        [DataMember]
        public bool UseUniqueIDPwd;

        [DataMember]
        public bool PreventUsrChgID;

        [DataMember]
        public bool ALWAYSUSEDDP;

        /// <summary>
        /// logical internal ID
        /// </summary>
        [DataMember]
        public int DDIID;

        /// <summary>
        /// DDIID, bSecured and bInternal repeat fields of CnDDDIInfos_wcf, so keep them in step
        /// when mapping between the two.
        /// </summary>
        [DataMember]
        public bool bSecured;

        [DataMember]
        public bool RunInServerProcess;

        [DataMember]
        public bool UseWindowsProcess;

        [DataMember]
        public bool bInternal;
    }
}
