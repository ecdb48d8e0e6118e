using System;

using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Infos about a DDI
    /// </summary>
    [Guid("5404E8CA-0FB4-4C15-8707-1F90C7B5C9FD")]
    [ComVisible(true)]
    public class CnDDDIInfos : ICnDDDIInfos
    {
        /// <summary>
        /// Plain data holder for COM clients; the properties do no validation.
        /// </summary>
        private string _DDIAlias;
        /// <summary>
        /// DDI alias
        /// </summary>
        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }

        private bool _IsSecured;
        /// <summary>
        /// is the DDI secured
        /// </summary>
        public bool IsSecured
        {
            get { return _IsSecured; }
            set { _IsSecured = value; }
        }

        private int _DDIID;
        /// <summary>
        /// DDI id
        /// </summary>
        public int DDIID
        {
            get { return _DDIID; }
            set { _DDIID = value; }
        }

        private string _Provider;
        /// <summary>
        /// DDI Provider
        /// </summary>
        public string Provider
        {
            get { return _Provider; }
            set { _Provider = value; }
        }

        private bool _IsInternal;
        /// <summary>
        /// Is this DDI and internal system DDI?
        /// </summary>
        public bool IsInternal
        {
            get { return _IsInternal; }
            set { _IsInternal = value; }
        }

        /// <summary>
        /// COnstructor
        /// </summary>
        /// <param name="ddiAlias"></param>
        /// <param name="isSecured"></param>
        /// <param name="ddiID"></param>
        /// <param name="provider"></param>
        /// <param name="isInternal"></param>
        public CnDDDIInfos(string ddiAlias, bool isSecured, int ddiID, string provider, bool isInternal)
        {
            // The values are assigned through the setters. A null alias or provider is kept as it
            // is.
            DDIAlias = ddiAlias;
            IsSecured = isSecured;
            DDIID = ddiID;
            Provider = provider;
            IsInternal = isInternal;
        }

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public CnDDDIInfos()
        { 
        }
    }
}
