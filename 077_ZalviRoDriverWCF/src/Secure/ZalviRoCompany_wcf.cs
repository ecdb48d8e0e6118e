/*
 * WCF data contract carrying a company's name and whether it is active.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    [DataContract]
    public struct ZalviRoCompany_wcf
    {
        [DataMember]
        public String CompanyName;

        [DataMember]
        public bool IsActive;
    }
}
