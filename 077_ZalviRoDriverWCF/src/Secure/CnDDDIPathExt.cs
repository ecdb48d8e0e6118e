using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// a group of DDI path
    /// </summary>
    [DataContract]
    public struct CnDDDIPathExt
    {
        /// <summary>
        /// Same alias and path pair as CnDDDIPath_wcf, without Company and GroupName.
        /// </summary>
        [DataMember]
        public String DDIAlias;

        [DataMember]
        public String DDIPath;
    }
}
