using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;

using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// DDIs management COM wrapper
    /// </summary>
    [Guid("FABE4FDB-47D2-4D29-B34B-573571C37657")]
    [ComVisible(true)]
    public class ZalviroDDIsManagement : IDDIsManagement, IDisposable
    {
        #region private member
        /// <summary>
        /// Named pipe factory
        /// </summary>
        private ChannelFactory<WCF.Secure.IDDIs> m_pipeFactory;
        /// <summary>
        /// Named pipe proxy
        /// </summary>
        private IDDIs m_pipeProxy = null;

        /// <summary>
        /// Client connection to the server
        /// </summary>
        protected Boolean m_bConnected = false;
        #endregion

        #region IDDIsManagement Members

        /// <summary>
        /// Check that the connection to the server is established
        /// If not try to reach it.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;

            // Any earlier factory is closed first, so calling this again replaces the channel
            // rather than leaking the old one.
            if (null != m_pipeProxy)
            {
                this.Dispose();
            }

            try
            {
                // This endpoint carries no authentication behavior; dvUser is not used here.
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/DDIs";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // Raised to the int maximum so that full DDI lists are not rejected by the default
                // receive quota.
                binding.MaxReceivedMessageSize = int.MaxValue;
                // Twenty seconds per send, so a stalled service does not block the COM client.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IDDIs>(binding, epAddress);
                // The pipe opens on the first service call, so connection errors appear there
                // rather than in this try block.
                m_pipeProxy = m_pipeFactory.CreateChannel();
                ICommunicationObject channel = (ICommunicationObject)m_pipeProxy;
                channel.Faulted += (s, e) => { if (ReferenceEquals(channel, m_pipeProxy)) m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Leaves the object disconnected, so the next call tries to connect again.
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Check that the connection to the server is established
        /// If not try to reach it.
        /// </summary>
        protected void CheckConnection()
        {
            // The data methods fall back to this overload, which has no credentials. If a
            // connection made by InitConnection fails, the replacement is anonymous.
            m_bConnected = false;

            if (null != m_pipeProxy)
            {
                this.Dispose();
            }

            try
            {
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/DDIs";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IDDIs>(binding, epAddress);
                m_pipeProxy = m_pipeFactory.CreateChannel();
                ICommunicationObject channel = (ICommunicationObject)m_pipeProxy;
                channel.Faulted += (s, e) => { if (ReferenceEquals(channel, m_pipeProxy)) m_bConnected = false; };
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Initialize the connection with the server (with authent behaviors)
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="cnxId"></param>
        public void InitConnection(string dvUser, string cnxId)
        {

            // This is the only path that attaches credentials for DDI calls.
            m_bConnected = false;

            if (null != m_pipeProxy)
            {
                this.Dispose();
            }

            try
            {
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/DDIs";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IDDIs>(binding, epAddress);

                // The behavior must be added before CreateChannel; channels created earlier do not
                // get it.
                ZalviRo.Driver.Service.ZalviRoAuthentBehavior authBehavior = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(dvUser, cnxId);
                m_pipeFactory.Endpoint.Behaviors.Add(authBehavior);
                m_pipeProxy = m_pipeFactory.CreateChannel();
                ICommunicationObject channel = (ICommunicationObject)m_pipeProxy;
                channel.Faulted += (s, e) => { if (ReferenceEquals(channel, m_pipeProxy)) m_bConnected = false; };
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Get all the DDI aliases for a given company
        /// </summary>
        /// <param name="company"></param>
        /// <param name="bIncludeInternalDDIs">To include internal DDIs</param>
        /// <returns>DDI aliases</returns>
        public string[] GetAllDDIAliases(string company, bool bIncludeInternalDDIs)
        {
            try
            {
                // Only the flag is checked. A faulted channel clears the flag, so the next call
                // connects again.
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.GetAllDDIAliases(company, bIncludeInternalDDIs);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                // Rethrowing with "throw ex" resets the stack trace.
                throw ex;
            }
        }


        /// <summary>Get all DDIs for a given company</summary>
        /// <param name="company"></param>
        /// <returns>DDIs</returns>
        public ICnDDDI[] GetAllDDIs(string company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // A null array from the service causes a NullReferenceException in the foreach. An
                // empty array returns an empty result.
                CnDDDI_wcf[] wcfDDIs = m_pipeProxy.GetAllDDIs(company);
                List<CnDDDI> resultDDIs = new List<CnDDDI>();
                foreach (CnDDDI_wcf ddi in wcfDDIs)
                {
                    // The argument order must follow the CnDDDI constructor exactly; bool
                    // arguments in the wrong order still compile.
                    resultDDIs.Add(new CnDDDI(ddi.DDICompany, ddi.DDIAlias, ddi.AllowDA, ddi.Locked, ddi.NbMaxUser, ddi.UserID, ddi.Pwd, ddi.UseUniqueIDPwd, ddi.PreventUsrChgID, ddi.ALWAYSUSEDDP, ddi.DDIID, ddi.bSecured, ddi.RunInServerProcess, ddi.UseWindowsProcess, ddi.bInternal));
                }

                return resultDDIs.ToArray();
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Get all the secure DDI aliases for a given company
        /// </summary>
        /// <param name="company"></param>
        /// <param name="bIncludeInternalDDIs">To include internal DDIs</param>
        /// <returns>Secured DDI aliases</returns>
        public string[] GetSecuredDDIAliases(string company, bool bIncludeInternalDDIs)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.GetSecuredDDIAliases(company, bIncludeInternalDDIs);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }


        /// <summary>Get all secure DDIs for a given company</summary>
        /// <param name="company"></param>
        /// <returns>Secure DDI</returns>
        public ICnDDDIInfos[] GetSecuredDDIs(string company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<CnDDDIInfos> resultDDIs = new List<CnDDDIInfos>();
                CnDDDIInfos_wcf[] wcfDDIs = m_pipeProxy.GetSecuredDDIs(company);

                foreach (CnDDDIInfos_wcf wcfDDI in wcfDDIs)
                {
                    // The WCF names bSecured and bInternal map to IsSecured and IsInternal here.
                    resultDDIs.Add(new CnDDDIInfos(wcfDDI.DDIAlias, wcfDDI.bSecured, wcfDDI.DDIID, wcfDDI.Provider, wcfDDI.bInternal));
                }

                return resultDDIs.ToArray();
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }

        }

        /// <summary>Add a new DDI</summary>
        /// <param name="company"></param>
        /// <param name="ddiAlias"></param>
        /// <param name="allowDA"></param>
        /// <param name="locked"></param>
        /// <param name="nbMaxUser"></param>
        /// <param name="userID"></param>
        /// <param name="pwd"></param>
        /// <param name="useUniqueIDPwd"></param>
        /// <param name="preventUsrChgID"></param>
        /// <param name="alwaysUseDDP"></param>
        /// <param name="ddiid"></param>
        /// <param name="isSecured"></param>
        /// <param name="runInServerProcess"></param>
        /// <param name="useWindowsProcess"></param>
        public void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess)
        {
            // This method has no isInternal parameter, so a DDI cannot be created as internal
            // through it.
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.AddNewDDI(company, ddiAlias, allowDA, locked, nbMaxUser, userID, pwd, useUniqueIDPwd, preventUsrChgID, alwaysUseDDP, ddiid, isSecured, runInServerProcess, useWindowsProcess);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>Fonction updating a DDI</summary>
        /// <param name="company">company to update</param>
        /// <param name="ddiAlias">Surrent DDI alias</param>
        /// <param name="newDDIAlias">New DDI alias</param>
        /// <param name="allowDA"></param>
        /// <param name="locked"></param>
        /// <param name="nbMaxUser"></param>
        /// <param name="userID"></param>
        /// <param name="pwd"></param>
        /// <param name="useUniqueIDPwd"></param>
        /// <param name="preventUsrChgID"></param>
        /// <param name="alwaysUseDDP"></param>
        /// <param name="ddiid"></param>
        /// <param name="isSecured"></param>
        /// <param name="runInServerProcess"></param>
        /// <param name="useWindowsProcess"></param>
        public void UpdateDDI(string company, string ddiAlias, string newDDIAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess)
        {
            try
            { 
                if (!m_bConnected)
                    CheckConnection();

                // The DDI is addressed by its current alias ddiAlias, while ddiInfo carries
                // newDDIAlias. Passing the same alias for both keeps the name unchanged.
                CnDDDI_wcf ddiInfo = new CnDDDI_wcf();
                ddiInfo.DDICompany = company;
                ddiInfo.DDIAlias = newDDIAlias;
                ddiInfo.AllowDA = allowDA;
                ddiInfo.Locked = locked;
                ddiInfo.NbMaxUser = nbMaxUser;
                ddiInfo.UserID = userID;
                ddiInfo.Pwd = pwd;
                ddiInfo.UseUniqueIDPwd = useUniqueIDPwd;
                ddiInfo.PreventUsrChgID = preventUsrChgID;
                ddiInfo.ALWAYSUSEDDP = alwaysUseDDP;
                ddiInfo.DDIID = ddiid;
                ddiInfo.bSecured = isSecured;
                ddiInfo.RunInServerProcess = runInServerProcess;
                // bInternal is never set, so it is sent as false whatever the stored DDI has.
                ddiInfo.UseWindowsProcess = useWindowsProcess;
                
                m_pipeProxy.UpdateDDI(company, ddiAlias, ddiInfo);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>Function removing a DDI</summary>
        /// <param name="company"></param>
        /// <param name="AliasDDI"></param>
        /// <returns>True is the DDI was successfully removed</returns>
        public bool RemoveDDI(string company, string AliasDDI)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveDDI(company, AliasDDI);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>Get a DDI with specified alias</summary>
        /// <param name="company">Company containing the DDI</param>
        /// <param name="AliasDDI">Alias of the DDI</param>
        /// <returns>ZalviRo Secure DDI object</returns>
        public ICnDDDI GetDDI(string company, string AliasDDI)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                CnDDDI_wcf ddiInfo = m_pipeProxy.GetDDI(company, AliasDDI);
                // A null reply for an unknown alias causes a NullReferenceException here. Use
                // DDIExists first to avoid it.
                return new CnDDDI(ddiInfo.DDICompany, ddiInfo.DDIAlias, ddiInfo.AllowDA, ddiInfo.Locked, ddiInfo.NbMaxUser, ddiInfo.UserID, ddiInfo.Pwd, ddiInfo.UseUniqueIDPwd, ddiInfo.PreventUsrChgID, ddiInfo.ALWAYSUSEDDP, ddiInfo.DDIID, ddiInfo.bSecured, ddiInfo.RunInServerProcess, ddiInfo.UseWindowsProcess, ddiInfo.bInternal);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>Test if a DDI with specified alias exists in the system</summary>
        /// <param name="company"></param>
        /// <param name="AliasDDI"></param>
        /// <returns>True if the DDI exists, false otherwise</returns>
        public bool DDIExists(string company, string AliasDDI)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.DDIExists(company, AliasDDI);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        /// <summary>Get all the groups associated with the DDI</summary>
        /// <param name="company"></param>
        /// <param name="AliasDDI"></param>
        /// <returns>Array of pairs GroupName, DDISaveLocation</returns>
        public ICnDDDIPath[] GetDDIPaths(string company, string AliasDDI)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Each service row becomes a COM-visible CnDDDIPath with its company, group, alias
                // and path.
                List<CnDDDIPath> resultList = new List<CnDDDIPath>();
                CnDDDIPath_wcf[] wcfddiPath = m_pipeProxy.GetDDIPaths(company, AliasDDI);

                foreach (CnDDDIPath_wcf ddiPath in wcfddiPath)
                {
                    resultList.Add(new CnDDDIPath(ddiPath.Company, ddiPath.GroupName, ddiPath.DDIAlias, ddiPath.DDIPath));
                }

                return resultList.ToArray();
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Close resources
        /// </summary>
        public void Dispose()
        {
            // The factory is closed only when a proxy exists.
            if (null != m_pipeProxy)
            {
                if (null != m_pipeFactory)
                {
                    try
                    {
                        // On a faulted channel or timeout, Abort is used instead. Other exception
                        // types pass through and leave the fields set.
                        m_pipeFactory.Close();
                    }
                    catch (CommunicationException)
                    {
                        m_pipeFactory.Abort();
                    }
                    catch (TimeoutException)
                    {
                        m_pipeFactory.Abort();
                    }
                    // Clearing both fields makes Dispose safe to call repeatedly and allows a new
                    // connection afterwards.
                    m_pipeFactory = null;
                }
                m_pipeProxy = null;
            }
        }

        #endregion

    }
}
