/*
 * Connects COM callers to the company service over a local net.tcp channel and forwards each
 * company call through it. A connect method builds the binding and endpoint from the port that
 * ReadZalviRoLogPort gives, opens the proxy and sets m_bConnected. Each public call connects first
 * when that flag is false. A Faulted handler and every failed call clear the flag, so the next
 * call builds a new channel, and the parameterless CheckConnection adds back the authentication
 * behavior that InitConnection saved. Dispose closes the factory and clears the proxy, and each
 * connect method calls it first when a proxy already exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;
using System.ServiceModel;

using ZalviRo.Core.Exceptions;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// COM-visible connector for company records. Connection failures throw
    /// ZalviRoDriverException, but the public methods wrap that again in a plain Exception.
    /// </summary>
    [Guid("90FF5013-6E48-4F3D-B29D-878660DB47DC"),
    ComVisible(true)]
	public class ZalviroCompaniesManagement : ZalviRoDriverInteropDisposableBase, ICompaniesManagement
	{
		#region Implementation / Private members

        #region Private members

        /// <summary>
        /// Replaced by every connect method; Dispose closes it and sets it to null.
        /// </summary>
        private ChannelFactory<ZalviRo.Driver.WCF.Secure.ICompanies> m_channelFactory  = null;
        /// <summary>
        /// The channel each public method calls; Dispose closes the factory only while this is
        /// non-null.
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.ICompanies m_proxy  = null;
 
        #endregion

        #region virtual protected methods

        /// <summary>
        /// True only after a connect method ends without throwing. Dispose, the channel's Faulted
        /// event and any failed public call set it to false, which makes the next public call
        /// reconnect.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Connects without an authentication behavior and also drops the one InitConnection saved,
        /// so channels rebuilt later by the public calls carry none until InitConnection runs
        /// again.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;
            m_authBehavior = null;
            // Closes the previous factory before its field is overwritten; Dispose also clears
            // m_bConnected and calls base.Dispose.
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                // Lifts the WCF default limit of 65536 bytes on a received message, so large
                // replies are not rejected.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();
                var logPort = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                // The port from ReadZalviRoLogPort goes into a loopback address, so the service
                // must run on this machine.
                var address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Companies",logPort.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.ICompanies>(binding, address);

                // The factory goes by ref, so m_channelFactory holds whatever OpenChannel leaves
                // there. The Faulted handler is hooked to the returned proxy, so a dropped channel
                // forces the next call to reconnect.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Drops a proxy set during this attempt and leaves m_bConnected false before the
                // error is wrapped, with the original as its inner exception.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the AlreTia DAL Service", ex);

            }
            m_bConnected = true;

        }

        /// <summary>
        /// The overload the public calls use to connect on demand. It builds the same endpoint, but
        /// it keeps m_authBehavior instead of clearing it.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();
                var logPort = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                var address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Companies", logPort.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.ICompanies>(binding, address);
                // The saved instance is added to each new factory. When InitConnection has not
                // run, or the public overload cleared it, the channel has no such behavior.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);

                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the AlreTia DAL Service", ex);

            }
            m_bConnected = true;

        }

        /// <summary>
        /// Same endpoint as CheckConnection, but the channel carries ZalviRoAuthentBehavior built
        /// from dvUser and cnxId.
        /// </summary>
        public void InitConnection(string dvUser, String cnxId)
        {
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();
                var logPort = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                var address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Companies", logPort.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.ICompanies>(binding, address);

                ZalviRo.Driver.Service.ZalviRoAuthentBehavior behavior = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(behavior);
                // Saved only once it is on the endpoint; it stays saved even if opening the
                // channel then fails.
                m_authBehavior = behavior;

                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the AlreTia DAL Service", ex);

            }
            m_bConnected = true;

        }
        #endregion

		#endregion


		#region Implementation of ICompaniesManagement

		/// <summary>
		/// Any failure, including a failed connect, clears m_bConnected and comes out as a plain
		/// Exception with the original as InnerException.
		/// </summary>
		public IZalviRoCompany[] GetCompanies()
		{

			try
			{
				#region Log in

				// The trace object exists only when TraceCallMode is non-zero. A using on null is
				// allowed and does nothing at its end, so otherwise nothing is logged.
				using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
				{

					#endregion

					if (!m_bConnected)
						CheckConnection();

                    // Each service result is copied into this assembly's COM-visible
                    // ZalviRoCompany. An empty result gives an empty array.
                    var lc = new List<ZalviRoCompany>();
                    // A null result makes the foreach throw, and that error takes the same
                    // wrapping path as a failed call.
                    var apiResults = m_proxy.GetCompanies();
                    foreach(var apiRes in apiResults)
                        lc.Add(new ZalviRoCompany(apiRes.CompanyName, apiRes.IsActive));
                                        
                    // This relies on array covariance: the array is really a ZalviRoCompany[].
                    // Storing another IZalviRoCompany implementation in it throws
                    // ArrayTypeMismatchException.
                    IZalviRoCompany[] ret = lc.ToArray();

					return ret;

					#region Log out

				}

				#endregion

			}
			catch (Exception ex)
			{
				// Set even when the service, not the channel, reported the error, so the next call
				// opens a new channel.
				m_bConnected = false;
				string sMsg = ex.Message;
				// The message is the BuildCalleeString result, a comma and a space, then
				// ex.GetMessage(). A connect failure arrives here as ZalviRoDriverException with
				// the network error inside it.
				throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
			}
		}

		/// <summary>
		/// Passes the name and flag to the service unchanged; there are no local checks on them.
		/// </summary>
		public void AddNewCompany(string companyName, bool bActive)
		{

			try
			{
				#region Log in

				using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
				{

					#endregion

					if (!m_bConnected)
						CheckConnection();

					m_proxy.AddNewCompany(companyName, bActive);

					#region Log out

				}

				#endregion

			}
			catch (Exception ex)
			{
				m_bConnected = false;
				string sMsg = ex.Message;
				throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
			}
		}

		/// <summary>
		/// Returns the service's bool as is; a failure throws instead of returning false.
		/// </summary>
		public bool RemoveCompany(string companyName)
		{

			try
			{
				#region Log in

				using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
				{

					#endregion

					if (!m_bConnected)
						CheckConnection();

					return m_proxy.RemoveCompany(companyName);

					#region Log out

				}

				#endregion

			}
			catch (Exception ex)
			{
				m_bConnected = false;
				string sMsg = ex.Message;
				throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
			}
		}

		/// <summary>
		/// Both names go to the service unchanged; no local check compares them.
		/// </summary>
		public void RenameCompany(string oldCompanyName, string newCompanyName)
		{

			try
			{
				#region Log in

				using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
				{

					#endregion

					if (!m_bConnected)
						CheckConnection();

					m_proxy.RenameCompany(oldCompanyName, newCompanyName);

					#region Log out

				}

				#endregion

			}
			catch (Exception ex)
			{
				m_bConnected = false;
				string sMsg = ex.Message;
				throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
			}
		}

		/// <summary>
		/// Same connect, call and wrap steps as the other company calls, with the arguments passed
		/// through.
		/// </summary>
		public void SetCompanyIsActive(string company, bool bActive)
		{

			try
			{
				#region Log in

				using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
				{

					#endregion

					if (!m_bConnected)
						CheckConnection();

					m_proxy.SetCompanyIsActive(company, bActive);

					#region Log out

				}

				#endregion

			}
			catch (Exception ex)
			{
				m_bConnected = false;
				string sMsg = ex.Message;
				throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
			}
		}


		#endregion

		#region IZalviRoDriverInteropDisposable implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
		{
			#region Log in

			using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
			{

				#endregion

				// Nothing is closed when no proxy was made. Close can throw CommunicationException
				// or TimeoutException on a faulted or slow channel, and Abort then tears the
				// factory down without waiting.
				if (m_proxy != null)
				{
					if (m_channelFactory != null)
					{
						try
						{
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
						m_channelFactory = null;
					}
					m_proxy = null;
				}
				// Cleared even with no proxy, so a later public call reconnects.
				m_bConnected = false;
				base.Dispose();

				#region Log out

			}

			#endregion

		}

		#endregion IZalviRoDriverInteropDisposable implementation

	 
	}
}
