using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    ///  BuilderManager Datasource login class - DAL use it
    ///  to set a new datasource access for D7 final user account
    /// </summary>
    [DataContract]
    public struct CnDDSLogin_wcf
    {
        /// <summary>
        /// Company, UserID and Datasource identify the entry. DSLogin and DSPassword are
        /// plain-string credentials for that datasource.
        /// </summary>
        [DataMember]
        public String Company;

        [DataMember]
        public String UserID;

        [DataMember]
        public String Datasource;

        [DataMember]
        public String DSLogin;

        [DataMember]
        public String DSPassword;
    }
}
