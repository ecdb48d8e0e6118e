/*
 * WCF data contract pairing a company and a group name with a DDI alias and its DDI path.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// a group of DDI path
    /// </summary>
    [DataContract]
    public struct CnDDDIPath_wcf
    {
        [DataMember]
        public String Company;

        [DataMember]
        public String GroupName;

        [DataMember]
        public String DDIAlias;

        [DataMember]
        public String DDIPath;
    }
}
