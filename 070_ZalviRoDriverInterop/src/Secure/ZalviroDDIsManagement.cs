/*
 * Wraps a WCF NetTcp client for a local secure DDI service and exposes it to COM callers through
 * IDDIsManagement. Each of three connect methods builds the binding, the endpoint and a
 * ChannelFactory, then opens the channel into m_proxy. Only InitConnection attaches an
 * authentication behavior; it is kept in m_authBehavior and reattached by the parameterless
 * CheckConnection. Every operation first reconnects lazily when m_bConnected is false or the
 * channel has faulted, then calls the proxy and maps WCF data types to local CnDDDI types. A
 * failure clears m_bConnected so the next call rebuilds the channel, and the error is rethrown
 * with the method and class name.
 */
using ZalviRo.Core;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Scm = System.ServiceModel.Channels.Message;

namespace ZalviRo.Driver.Interop.Secure
{
	/// <summary>
	/// ComVisible with a fixed Guid lets COM clients create this class under a stable class
	/// identifier and call the Dispose override below to release the channel.
	/// </summary>
	[ComVisible(true)]
    [Guid("FABE4FDB-47D2-4D29-B34B-573571C37657")]
    public class ZalviroDDIsManagement : ZalviRoDriverInteropDisposableBase, IDDIsManagement
    {
		/// <summary>
		/// Owns the open channel; Dispose closes it and sets it to null, but only when m_proxy is
		/// also set.
		/// </summary>
		private ChannelFactory<ZalviRo.Driver.WCF.Secure.IDDIs> m_channelFactory = null;
		/// <summary>
		/// Channel returned by Common.OpenChannel; null before the first successful connect and
		/// after Dispose.
		/// </summary>
		private ZalviRo.Driver.WCF.Secure.IDDIs m_proxy = null;
        /// <summary>
        /// Set true only as the last step of a successful connect. Connect start, any failed
        /// operation and Dispose all clear it, which makes the next operation reconnect.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Closes the connection that calls CheckConnection, use it as if it would be for normal connection
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // Cleared before anything else so that, if the steps below throw, the object stays
            // marked as disconnected.
            m_bConnected = false;
            // This overload does not use dvUser and drops any stored behavior, so this channel and
            // later lazy reconnects carry no authentication behavior.
            m_authBehavior = null;
            //User change, we close the connection and reestablish it
            if (m_proxy != null) Dispose();
            // A proxy that was still open has just been released through the Dispose override,
            // which closes its factory before a new one is built here.
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                // Int32.MaxValue lifts WCF's default receive limit, so large DDI lists are not
                // rejected for size.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                // SendTimeout bounds how long each call on this channel may spend sending before
                // it fails.
                binding.SendTimeout = Common.ReadNetworkTimeout();

                // If no port is configured, port.Value throws InvalidOperationException, which the
                // catch below wraps as a ZalviRoDriverException.
                int? port = Driver.WCF.UserManagementService.ReadZalviRoLogPort();
                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/DDIs", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IDDIs>(binding, endpoint);
                // The factory is passed by ref, so OpenChannel may replace m_channelFactory before
                // returning the proxy.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                // Releases whatever was built before rethrowing; m_bConnected stays false because
                // it is only set after the try.
                Dispose();
                // The original failure is kept as the inner exception.
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind Reporting DAL Service", e);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Used lazily by every operation while not connected; it attaches the authentication
        /// behavior of an earlier InitConnection only.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            //User change, we close the connection and reestablish it
            if (m_proxy != null) Dispose();
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                // Same port rule as the other connect methods: a missing port makes port.Value
                // throw, and the catch turns that into a ZalviRoDriverException.
                int? port = Driver.WCF.UserManagementService.ReadZalviRoLogPort();
                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/DDIs", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IDDIs>(binding, endpoint);
                // Reattaches the behavior stored by InitConnection, so a rebuild after a failed
                // call or a fault keeps the same user and connection id. It is null before any
                // InitConnection and after CheckConnection(string).
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                // Same cleanup as in the other overload; callers of operations see this exception
                // wrapped a second time by their catch block.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind Reporting DAL Service", e);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Connects with the user and connection id carried by an endpoint behavior; once this
        /// succeeds, later operations reuse this channel unless it faults or a call fails.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {
            // Cleared first so that a failure anywhere below leaves the object disconnected.
            m_bConnected = false;
            //User change, we close the connection and reestablish it
            if (m_proxy != null) Dispose();
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? port = Driver.WCF.UserManagementService.ReadZalviRoLogPort();
                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/DDIs", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IDDIs>(binding, endpoint);

                // Ajout du ZalviRoAuthentBehavior pour récupérer NomWindows et NomMachine
                ZalviRo.Driver.Service.ZalviRoAuthentBehavior myBehavior = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(dvUser, cnxId);
                // Added before the channel is opened, because WCF applies endpoint behaviors when
                // the factory opens and does not accept changes afterwards.
                m_channelFactory.Endpoint.Behaviors.Add(myBehavior);
                // Stored before opening, so it is kept even when the open below fails, and lazy
                // reconnects still use it.
                m_authBehavior = myBehavior;

                // If this throws, m_authBehavior already holds the new behavior while m_bConnected
                // remains false.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind Reporting DAL Service", e);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Channels made by ChannelFactory implement ICommunicationObject. A null proxy gives
        /// false, and a faulted channel cannot carry further calls, so callers rebuild it.
        /// </summary>
        private bool IsProxyFaulted()
        {
            ICommunicationObject channel = m_proxy as ICommunicationObject;
            return channel != null && channel.State == CommunicationState.Faulted;
        }

        #region IDDIsManagement Members

        //Returns an array of aliases of all DDIs in DVData
        public string[] GetAllDDIAliases(string company, bool bIncludeInternalDDIs)
		{
			try
			{                
				// The trace object is created only when tracing is on; using accepts null and then
				// disposes nothing.
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    // Connects when not yet connected or when the channel has faulted after
                    // connecting.
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
					return m_proxy.GetAllDDIAliases(company, bIncludeInternalDDIs);
				}
			}
			catch (Exception exp)
			{
				// Clearing the flag makes the next operation rebuild the channel through
				// CheckConnection(), with any stored behavior.
				m_bConnected = false;
				string msg = exp.Message;
				// The new message is the callee string, then ", ", then the text from GetMessage.
				// The original exception stays as the inner exception, including a
				// ZalviRoDriverException thrown while connecting.
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        //Returns an array of DDI in IAdmin
        public ICnDDDI[] GetAllDDIs(string company)
        {
            try
            {
                using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // The service result is copied field by field into local CnDDDI objects, so
                    // callers never hold WCF types.
                    ZalviRo.Driver.WCF.Secure.CnDDDI_wcf[] DDIList = m_proxy.GetAllDDIs(company);
                    List<CnDDDI> DVDDIList = new List<CnDDDI>();
                    // A null array from the service throws here and reaches the catch like any
                    // other failure.
                    foreach (ZalviRo.Driver.WCF.Secure.CnDDDI_wcf wcfDDI in DDIList)
                    {
                        // Argument order must match the CnDDDI constructor; all fifteen values are
                        // copied, bInternal included.
                        DVDDIList.Add(new CnDDDI(wcfDDI.DDICompany, wcfDDI.DDIAlias, wcfDDI.AllowDA, wcfDDI.Locked, wcfDDI.NbMaxUser, wcfDDI.UserID, wcfDDI.Pwd, wcfDDI.UseUniqueIDPwd, wcfDDI.PreventUsrChgID, wcfDDI.ALWAYSUSEDDP, wcfDDI.DDIID, wcfDDI.bSecured, wcfDDI.RunInServerProcess, wcfDDI.UseWindowsProcess, wcfDDI.bInternal));
                    }
                    return DVDDIList.ToArray();
                }
            }
            catch (Exception exp)
            {
                m_bConnected = false;
                string msg = exp.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
            }
        }

		//Returns an array of aliases of all secured DDIs in IAdmin
		public string[] GetSecuredDDIAliases(string company, bool bIncludeInternalDDIs)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    return m_proxy.GetSecuredDDIAliases(company, bIncludeInternalDDIs);
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        public ICnDDDIInfos[] GetSecuredDDIs(string company)
        {
            try
            {
                using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // Same lazy connect rule as the other operations; the list is filled only
                    // after the call below succeeds.
                    List<CnDDDIInfos> lIsm = new List<CnDDDIInfos>();
                    ZalviRo.Driver.WCF.Secure.CnDDDIInfos_wcf[] lOutput = m_proxy.GetSecuredDDIs(company);
                    foreach (ZalviRo.Driver.WCF.Secure.CnDDDIInfos_wcf lItem in lOutput)
                        lIsm.Add(new CnDDDIInfos(lItem.DDIAlias, lItem.bSecured, lItem.DDIID, lItem.Provider, lItem.bInternal));
                    return lIsm.ToArray();
                }
            }
            catch (Exception exp)
            {
                m_bConnected = false;
                string msg = exp.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
            }
        }

        //Adds a new DDI in IAdmin
		public void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // Parameters go through flat, in the same order; no record object is built for
                    // an insert.
                    m_proxy.AddNewDDI(company, ddiAlias, allowDA, locked, nbMaxUser, userID, pwd, useUniqueIDPwd, preventUsrChgID, alwaysUseDDP, ddiid, isSecured, runInServerProcess, useWindowsProcess);
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        //Updates a DDI in IAdmin
		public void UpdateDDI(string company, string ddiAlias, string newDDIAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // The changes travel as one record, while ddiAlias, passed separately below,
                    // identifies the existing DDI.
                    ZalviRo.Driver.WCF.Secure.CnDDDI_wcf newDDI = new ZalviRo.Driver.WCF.Secure.CnDDDI_wcf();
                    newDDI.DDICompany = company;
                    // The new alias goes into the record. For example, renaming "Sales" to
                    // "Sales2" sends key "Sales" with record alias "Sales2"; passing the same
                    // alias twice keeps the name.
                    newDDI.DDIAlias = newDDIAlias;
                    newDDI.AllowDA = allowDA;
                    newDDI.Locked = locked;
                    newDDI.NbMaxUser = nbMaxUser;
                    newDDI.UserID = userID;
                    newDDI.Pwd = pwd;
                    newDDI.UseUniqueIDPwd = useUniqueIDPwd;
                    newDDI.PreventUsrChgID = preventUsrChgID;
                    newDDI.ALWAYSUSEDDP = alwaysUseDDP;
                    newDDI.DDIID = ddiid;
                    newDDI.bSecured = isSecured;
                    newDDI.RunInServerProcess = runInServerProcess;
                    newDDI.UseWindowsProcess = useWindowsProcess;
                    // Company is sent both as the lookup key and inside the record.
                    m_proxy.UpdateDDI(company, ddiAlias, newDDI);
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        //Removes a DDI from IAdmin
		public bool RemoveDDI(string company, string AliasDDI)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // The service's boolean is returned unchanged.
                    return m_proxy.RemoveDDI(company, AliasDDI);
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        //Obtains a DDI from IAdmin
        public ICnDDDI GetDDI(string company, string AliasDDI)
        {
            try
            {
                using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    ZalviRo.Driver.WCF.Secure.CnDDDI_wcf wcfDDI = m_proxy.GetDDI(company, AliasDDI);
                    // A null result from the service makes this line throw, and the catch wraps
                    // that like any other failure.
                    return new CnDDDI(wcfDDI.DDICompany, wcfDDI.DDIAlias, wcfDDI.AllowDA, wcfDDI.Locked, wcfDDI.NbMaxUser, wcfDDI.UserID, wcfDDI.Pwd, wcfDDI.UseUniqueIDPwd, wcfDDI.PreventUsrChgID, wcfDDI.ALWAYSUSEDDP, wcfDDI.DDIID, wcfDDI.bSecured, wcfDDI.RunInServerProcess, wcfDDI.UseWindowsProcess, wcfDDI.bInternal);
                }
            }
            catch (Exception exp)
            {
                m_bConnected = false;
                string msg = exp.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
            }
        }

        //Does this DDI exist in IAdmin?
		public bool DDIExists(string company, string AliasDDI)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    // Result comes straight from the service; a connection failure is thrown, not
                    // turned into false.
                    return m_proxy.DDIExists(company, AliasDDI);
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
				throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}

        //Gets the DDIPaths for a specific DDI.
        public ICnDDDIPath[] GetDDIPaths(string company, string AliasDDI)
		{
			try
			{
				using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
				{
                    if (!m_bConnected || IsProxyFaulted()) CheckConnection();
                    List<CnDDDIPath> DVDDIPathList = new List<CnDDDIPath>();
                    ZalviRo.Driver.WCF.Secure.CnDDDIPath_wcf[] DDIPathList = m_proxy.GetDDIPaths(company, AliasDDI);
                    foreach (ZalviRo.Driver.WCF.Secure.CnDDDIPath_wcf wcfDDIPath in DDIPathList)
                    {
                        // Each path keeps company, group name, DDI alias and path in that order.
                        DVDDIPathList.Add(new CnDDDIPath(wcfDDIPath.Company, wcfDDIPath.GroupName, wcfDDIPath.DDIAlias, wcfDDIPath.DDIPath));
                    }
                    return DVDDIPathList.ToArray();
				}
			}
			catch (Exception exp)
			{
				m_bConnected = false;
				string msg = exp.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exp.GetMessage(), exp);
			}
		}
        #endregion

        #region Dispose (for C++/CLI)
        /// <summary>
        /// Also called by the connect methods to drop an existing channel before building a new
        /// one.
        /// </summary>
        public override void Dispose()
        {
            using (TraceCurrentMethod traceCall = (Common.TraceCallMode == TraceCallMode.None) ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
            {
                // With no proxy the factory is left untouched, and only the flag and base cleanup
                // below run.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // Close shuts down gracefully. On a faulted factory it throws
                            // CommunicationException, and a slow close throws TimeoutException;
                            // Abort then tears it down at once. Other exception types propagate.
                            m_channelFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            m_channelFactory.Abort();
                        }
                        catch (TimeoutException)
                        {
                            m_channelFactory.Abort();
                        }
                        // Nulled on both paths, so a repeated Dispose does not touch a closed
                        // factory.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }

                // m_authBehavior is not cleared, so an operation after Dispose reconnects with the
                // same stored behavior.
                m_bConnected = false;
                // Base cleanup runs on every call, including each reconnect from the connect
                // methods.
                base.Dispose();
            }
        }
        #endregion
    }
}
