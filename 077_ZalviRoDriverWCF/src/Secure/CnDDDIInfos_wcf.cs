using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// Reduced DDI view with no company, user or password fields. Its same-named fields match those
    /// of CnDDDI_wcf.
    /// </summary>
    [DataContract]
    public struct CnDDDIInfos_wcf
    {
        /// <summary>
        /// DDI Name alias
        /// </summary>
        [DataMember]
        public String DDIAlias;

        /// <summary>
        /// logical internal ID
        /// </summary>
        [DataMember]
        public int DDIID;

        [DataMember]
        public bool bSecured;

        /// <summary>
        /// Data provider used for his DDI - DB, Datamart,
        /// </summary>
        [DataMember]
        public String Provider;

        [DataMember]
        public bool bInternal;
    }
}
