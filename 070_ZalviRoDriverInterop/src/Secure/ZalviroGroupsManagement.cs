/*
 * Gives COM clients group administration by forwarding each call over a net.tcp WCF channel to a
 * groups service on the local machine. InitConnection builds the channel with an authentication
 * behavior for a user and connection id. The parameterless CheckConnection builds it again and
 * reattaches that behavior if one was stored. Each operation connects lazily when m_bConnected is
 * false, calls m_proxy, and maps records between local and WCF types. On any exception it clears
 * m_bConnected and rethrows with the method name in front. All methods share m_proxy,
 * m_channelFactory, m_bConnected and m_authBehavior, so operations called before any
 * InitConnection go out on a channel that has no authentication behavior.
 */
#region using declarations

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Data.SqlClient;
using System.Data.Common;
using System.Reflection;
using System.Management;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Dynamic;
using System.Security.Cryptography.X509Certificates;
using ZalviRo;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.Service;
using Common = ZalviRo.Driver.Interop.Common;
using WCF = ZalviRo.Driver.WCF;
#endregion using declarations


namespace ZalviRo.Driver.Interop.Secure
{
	#region ZalviroGroupsManagement
	[ComVisible(true)]
    [Guid("34F943F9-3116-4CF5-A1D9-69E1F663BF83")]
    public class ZalviroGroupsManagement : ZalviRoDriverInteropDisposableBase, IGroupsManagement, IGroupsManagement2
	{
		#region Private fields

		/// <summary>
		/// Each connect method replaces this with a new factory, and Dispose closes it and sets it
		/// to null. It is passed by ref to Common.OpenChannel, so that call may also replace it.
		/// </summary>
		private System.ServiceModel.ChannelFactory<WCF.Secure.IGroups> m_channelFactory = null;
        /// <summary>
        /// Proxy that every operation calls. A non-null value tells the connect methods there is an
        /// earlier channel to release before building a new one.
        /// </summary>
        private WCF.Secure.IGroups m_proxy = null;
	    /// <summary>
	    /// True only after a channel was created without error. A faulted channel or a failed call resets it.
	    /// </summary>
	    protected bool m_bConnected = false;
	    // the user InitConnection connected as, kept when a faulted channel is made again
	    ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;


		#endregion Private fields


		#region Interfaces Implementation

		/// <summary>
		/// Builds the same plain channel as the parameterless overload. It first drops any stored
		/// authentication behavior, so neither this channel nor later lazy reconnects carry a user
		/// or connection id until InitConnection runs again.
		/// </summary>
		public void CheckConnection(string dvUser)
		{
			m_bConnected = false;
			// Clearing this is what sets this overload apart: CheckConnection() reattaches
			// m_authBehavior only when it is non-null.
			m_authBehavior = null;

			// Releases the old factory before the field is pointed at a new one. Dispose also
			// resets m_bConnected, which was already cleared above.
			if(m_proxy != null)
			{
				this.Dispose();
			}

			try
			{
				NetTcpBinding binding = new NetTcpBinding();

                // Raises the default 64 KB receive limit to the largest int, so large arrays of
                // groups, DDI paths or menu links can be received in one reply.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
			    // Send timeout comes from shared network settings instead of the WCF default.
			    binding.SendTimeout = Common.ReadNetworkTimeout();
			    // Only the port differs between connections; the host is the loopback address and
			    // the service path is fixed.
			    var zalviroPort = WCF.UserManagementService.ReadZalviRoLogPort(true);

                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Groups", zalviroPort.Value));

				m_channelFactory = new ChannelFactory<WCF.Secure.IGroups>(binding, endpointAddress);
				// OpenChannel returns the proxy that every operation uses. The Faulted handler
				// attached on the next line clears m_bConnected, so the next operation reconnects
				// instead of calling a dead channel. Every connect adds one such handler to its
				// own new proxy.
				m_proxy = Common.OpenChannel(ref m_channelFactory);
				((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
			}
			catch(Exception excp)
			{
				// Leaves the object disconnected before the failure is wrapped in
				// ZalviRoDriverException. When this runs inside an operation, the caller sees a
				// plain Exception whose inner exception is that ZalviRoDriverException.
				Dispose();

				throw new ZalviRoDriverException(
					"An exception occured when connecting to the Northwind DAL Service", excp);
			}

            // Set last, after the Faulted handler is attached, and reached only when nothing in
            // the try threw.
            m_bConnected = true;
		}

        /// <summary>
        /// Every operation uses this connect path when m_bConnected is false. It adds the
        /// authentication behavior of an earlier InitConnection only, so without one the channel
        /// built here carries no user or connection id.
        /// </summary>
        protected void CheckConnection()
        {
            // Cleared before any work, so if building the channel throws, the next operation still
            // takes the reconnect path.
            m_bConnected = false;

            // Dispose never touches m_authBehavior, so the behavior stored by InitConnection
            // survives this teardown and is reattached below.
            if (m_proxy != null)
            {
                Dispose();
            }

            try
            {
                NetTcpBinding binding = new NetTcpBinding();

                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();
                var zalviroPort = WCF.UserManagementService.ReadZalviRoLogPort(true);

                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Groups", zalviroPort.Value));

                m_channelFactory = new ChannelFactory<WCF.Secure.IGroups>(binding, endpointAddress);
                // Reattaches the same behavior instance that InitConnection stored, so a rebuilt
                // channel keeps that user and connection id. It has to be added before
                // OpenChannel, because WCF applies endpoint behaviors when the channel is opened.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception excp)
            {
                Dispose();

                throw new ZalviRoDriverException(
                    "An exception occured when connecting to the Northwind DAL Service", excp);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Builds the same channel as CheckConnection but attaches ZalviRoAuthentBehavior carrying
        /// dvUser and cnxId. Later operations reuse this channel because m_bConnected stays true
        /// after it, until a call fails.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
		{
			m_bConnected = false;

			if(m_proxy != null)
			{
				this.Dispose();
			}

			try
			{
				NetTcpBinding binding = new NetTcpBinding();

                binding.MaxReceivedMessageSize = Int32.MaxValue;
			    binding.SendTimeout = Common.ReadNetworkTimeout();
			    var zalviroPort = WCF.UserManagementService.ReadZalviRoLogPort(true);

                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Groups", zalviroPort.Value));

				m_channelFactory = new ChannelFactory<WCF.Secure.IGroups>(binding, endpointAddress);
                // The behavior is added to the endpoint before the channel opens, for the same
                // reason as in CheckConnection.
                var zalviRoAuthentBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(zalviRoAuthentBehavior);
                // Stored before OpenChannel runs. If opening then fails, the catch leaves this
                // value in place, and the next lazy CheckConnection retries with these
                // credentials.
                m_authBehavior = zalviRoAuthentBehavior;
				m_proxy = Common.OpenChannel(ref m_channelFactory);
				((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
			}
			catch(Exception excp)
			{
				Dispose();

				throw new ZalviRoDriverException(
					"An exception occured when connecting to the Northwind DAL Service", excp);
			}

			m_bConnected = true;
		}

		/// <summary>
		/// Returns one ZalviRoGroup per service record, in the order the service sends them. An
		/// empty service array gives an empty result.
		/// </summary>
		public IZalviRoGroup[] GetGroups(string company)
        {

            try
            {
                // When tracing is off, the using gets a null resource, which C# allows and simply
                // does not dispose. So a TraceCurrentMethod is created only when tracing is on,
                // and it covers the whole call.
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    // Lazy connect, repeated in every operation. After a fault, a failed call or
                    // Dispose, this rebuilds the channel through the parameterless overload and
                    // keeps any stored behavior.
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    var groupList = new List<ZalviRoGroup>();

                    // Copies company, name, description, super-admin flag and active flag from
                    // each WCF record. A null array from the service makes foreach throw, and the
                    // catch wraps that like any other failure.
                    foreach (WCF.Secure.ZalviRoGroup_wcf zalviroWCFGroup in m_proxy.GetGroups(company))
                        groupList.Add(new ZalviRoGroup(zalviroWCFGroup.GroupCompany, zalviroWCFGroup.GroupName,
                                                   zalviroWCFGroup.GroupDescription
                                                   , zalviroWCFGroup.IsSuperAdmin, zalviroWCFGroup.IsActive));

                    return groupList.ToArray();
                }
            }
            catch (Exception excp)
            {
                // Also set when the channel is healthy and only the service reported an error, so
                // the next operation always builds a fresh channel first.
                m_bConnected = false;
                String message = excp.Message;
                // Rethrows with the method and type name in front and the original as the inner
                // exception.
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
        }

		/// <summary>
		/// Passes the service's string array through unchanged.
		/// </summary>
		public String[] GetActiveGroups(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    // A null return from the service reaches the caller as null; no empty array is
                    // substituted.
                    return m_proxy.GetActiveGroups(company);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }

		}


		/// <summary>
		/// Builds one ZalviRoGroup from the record the service returns.
		/// </summary>
		public IZalviRoGroup GetGroup(string company, string groupName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    // If the service returns no record, reading its fields on the next line
                    // throws, and the caller gets the wrapped exception instead of null.
                    WCF.Secure.ZalviRoGroup_wcf zalviroWCFGroup = m_proxy.GetGroup(company, groupName);

                    return new ZalviRoGroup(zalviroWCFGroup.GroupCompany, zalviroWCFGroup.GroupName, zalviroWCFGroup.GroupDescription
                        , zalviroWCFGroup.IsSuperAdmin, zalviroWCFGroup.IsActive);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }

		}


		/// <summary>
		/// Returns the service's answer as is. A connection or service error surfaces as an
		/// exception, never as false.
		/// </summary>
		public bool GroupExists(string company, string groupName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GroupExists(company, groupName);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }

		}


		/// <summary>
		/// Forwards all five values unchanged. The active flag comes before the admin flag here,
		/// the same order the second UpdateGroup overload uses.
		/// </summary>
		public void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    m_proxy.AddNewGroup(company, groupName, bActive, bAdmin, description);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}


		/// <summary>
		/// company and groupname select the group to update. zalviroGroup supplies every value
		/// sent in its place.
		/// </summary>
		public void UpdateGroup(string company, string groupname, IZalviRoGroup zalviroGroup)
        {
            // The connect check runs before the record is built. A null zalviroGroup therefore
            // throws only after any reconnect, and that throw also clears m_bConnected.
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    WCF.Secure.ZalviRoGroup_wcf newWCFGroup = new WCF.Secure.ZalviRoGroup_wcf();
                    // GroupCompany comes from zalviroGroup, not from the company argument, so the
                    // key sent and the record sent can name different companies.
                    newWCFGroup.GroupCompany = zalviroGroup.GroupCompany;
                    // GroupID becomes the record's GroupName. For example, groupname "Sales" with
                    // GroupID "SalesEU" sends "Sales" as the key and "SalesEU" in the record.
                    newWCFGroup.GroupName = zalviroGroup.GroupID;
                    newWCFGroup.GroupDescription = zalviroGroup.GroupDescription;
                    newWCFGroup.IsSuperAdmin = zalviroGroup.IsSuperAdmin;
                    newWCFGroup.IsActive = zalviroGroup.IsActive;

                    // company and groupname go in as the key next to the record, so the service
                    // receives both the old identity and the new values in one call.
                    m_proxy.UpdateGroup(company, groupname, newWCFGroup);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

        /// <summary>
        /// Same call as the other overload, built from loose arguments. The old groupname selects
        /// the group, newGroupname goes in the record, and company fills both the key and
        /// GroupCompany. Example: company "C1", groupname "Sales", newGroupname "SalesEU" sends key
        /// C1/Sales and a record named SalesEU in C1.
        /// </summary>
        public void UpdateGroup(string company, string groupname, string newGroupname,string description,bool IsActive, bool IsAdmin)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    WCF.Secure.ZalviRoGroup_wcf newWCFGroup = new WCF.Secure.ZalviRoGroup_wcf();
                    newWCFGroup.GroupName = newGroupname;
                    newWCFGroup.GroupCompany = company;
                    newWCFGroup.GroupDescription = description;
                    // IsAdmin maps to IsSuperAdmin. The argument order is IsActive then IsAdmin,
                    // so swapping them at a call site silently swaps the flags.
                    newWCFGroup.IsSuperAdmin = IsAdmin;
                    newWCFGroup.IsActive = IsActive;

                    m_proxy.UpdateGroup(company, groupname, newWCFGroup);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
        }

		/// <summary>
		/// Returns the service's bool unchanged; errors come back as wrapped exceptions, not false.
		/// </summary>
		public bool RemoveGroup(string company, string groupName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.RemoveGroup(company, groupName);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		//CnDDDIPath

		public ICnDDDIPath[] GetGroupDDIPaths(string company, string groupName)
        {
            // Returns the DDI paths of one group as CnDDDIPath objects, one per service record and
            // in service order.
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    List<CnDDDIPath> zalviroInternalPaths = new List<CnDDDIPath>();

                    // Each record supplies company, group name, alias and path. A null array from
                    // the service throws here and is wrapped.
                    foreach (WCF.Secure.CnDDDIPath_wcf zalviroPath in m_proxy.GetGroupDDIPaths(company, groupName))
                        zalviroInternalPaths.Add(new CnDDDIPath(zalviroPath.Company, zalviroPath.GroupName, zalviroPath.DDIAlias, zalviroPath.DDIPath));

                    return zalviroInternalPaths.ToArray();
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Lists the group-to-path links of every group in the company. bIncludeInternalDDIs goes
		/// straight to the service, and no filtering happens on this side.
		/// </summary>
		public IZalviRoGroupDDIPathLnk[] GetAllGroupDDIPathLinks(string company, bool bIncludeInternalDDIs)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }
                    List<ZalviRoGroupDDIPathLnk> zalviroGroupDDIPathLnks = new List<ZalviRoGroupDDIPathLnk>();
                    
                    // Each record's GroupName becomes the link's GroupID; the other three fields
                    // keep their names.
                    foreach( WCF.Secure.CnDDDIPath_wcf ddiPath in m_proxy.GetAllGroupDDIPathLnks(company, bIncludeInternalDDIs))
                        zalviroGroupDDIPathLnks.Add(new ZalviRoGroupDDIPathLnk(ddiPath.Company, ddiPath.GroupName, ddiPath.DDIAlias, ddiPath.DDIPath));

                    return zalviroGroupDDIPathLnks.ToArray();
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Forwards the four strings unchanged; any check for duplicates or missing groups happens
		/// in the service, not here.
		/// </summary>
		public void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    m_proxy.AddDDIPathToGroup(company, groupName, DDIAlias, DDIPath);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Needs both alias and path along with company and group, and returns the service's bool
		/// unchanged.
		/// </summary>
		public bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.RemoveDDIPathFromGroup(company, groupName, DDIAlias, DDIPath);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}


		/// <summary>
		/// Sends the whole list for one group in a single call, with the target group given only by
		/// the company and groupName arguments.
		/// </summary>
		public void SetGroupDDIPaths(string company, string groupName, ICnDDDIPath[] ddiPaths)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    List<WCF.Secure.CnDDDIPath_wcf> wcfPaths = new List<WCF.Secure.CnDDDIPath_wcf>();
                    
                    // A null ddiPaths throws here and is wrapped by the catch. An empty array
                    // sends an empty list in one call.
                    foreach (ICnDDDIPath ddiPath in ddiPaths)
                    {
                        // Only Company, DDIAlias and DDIPath are copied into each record.
                        WCF.Secure.CnDDDIPath_wcf newPath = new WCF.Secure.CnDDDIPath_wcf();
                        newPath.Company = ddiPath.Company;
                        newPath.DDIAlias = ddiPath.DDIAlias;
                        newPath.DDIPath = ddiPath.DDIPath;
                        wcfPaths.Add(newPath);
                    }

                    // The list goes to the service as an array, in the same order as ddiPaths.
                    m_proxy.SetGroupDDIPaths(company, groupName, wcfPaths.ToArray());
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
        }



		//ZalviRoGroupMenuLnk

		public String[] GetGroupMenus(string company, string groupName)
        {
            // Returns the service's string array for one group unchanged.
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GetGroupMenus(company, groupName);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}


		/// <summary>
		/// Looks up in the opposite direction: from one menu id to the groups that hold it,
		/// returned unchanged.
		/// </summary>
		public String[] GetMenuGroups(string company, int menuID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GetMenuGroups(company, menuID);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

        /// <summary>
        /// Lists every group-to-menu link of the company as ZalviRoGroupMenuLnk objects.
        /// </summary>
        public IZalviRoGroupMenuLnk[] GetAllGroupMenuLinks(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                         CheckConnection();
                    }

                    List<ZalviRoGroupMenuLnk> zalviroMenuLnks = new List<ZalviRoGroupMenuLnk>();

                    // Each record supplies company, group name and menu id. A null array from the
                    // service throws here and is wrapped.
                    foreach (WCF.Secure.ZalviRoGroupMenuLnk_wcf zalviroMenuLnk in m_proxy.GetAllGroupMenuLnks(company))
                        zalviroMenuLnks.Add(new ZalviRoGroupMenuLnk(zalviroMenuLnk.Company, zalviroMenuLnk.GroupName, zalviroMenuLnk.MenuID));

                    return zalviroMenuLnks.ToArray();
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
        }

		/// <summary>
		/// The array named groups is passed through unchanged as the third argument of the
		/// service's SetGroupMenus.
		/// </summary>
		public void SetGroupMenus(string company, string groupName, String[] groups)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    m_proxy.SetGroupMenus(company, groupName, groups);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}
        
		/// <summary>
		/// Identifies the menu by name; AddMenuByIDToGroup below identifies it by numeric id.
		/// </summary>
		public void AddMenuToGroup(string company, string groupName, string menuName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    m_proxy.AddMenuToGroup(company, groupName, menuName);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Same as AddMenuToGroup, with the menu given by numeric id.
		/// </summary>
		public void AddMenuByIDToGroup(string company, string groupName, int menuID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    m_proxy.AddMenuByIDToGroup(company, groupName, menuID);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

        /// <summary>
        /// Takes groupID where the neighbouring methods take groupName, and forwards all three
        /// values unchanged.
        /// </summary>
        public void RestoreMenuLink(string company, string groupID, int menuID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }
                    m_proxy.RestoreMenuLink(company, groupID, menuID);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }

        }

		/// <summary>
		/// Menu given by name; returns the service's bool unchanged.
		/// </summary>
		public bool RemoveMenuFromGroup(string company, string groupName, string menuName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.RemoveMenuFromGroup(company, groupName, menuName);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Menu given by numeric id; returns the service's bool unchanged.
		/// </summary>
		public bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.RemoveMenuByIDFromGroup(company, groupName, menuID);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Returns the service's string array for the company unchanged.
		/// </summary>
		public String[] GetGroupsWithNoDataAccess(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GetGroupsWithNoDataAccess(company);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Returns the service's string array for the company unchanged.
		/// </summary>
		public String[] GetGroupsWithNoUser(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GetGroupsWithNoUser(company);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }
		}

		/// <summary>
		/// Sends the whole groups array in one call. The order and length of the result are
		/// whatever the service returns.
		/// </summary>
		public String[] GetGroupsAliases(string company, String[] groups)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                    {
                        CheckConnection();
                    }

                    return m_proxy.GetGroupsAliases(company, groups);
                }
            }
            catch (Exception excp)
            {
                m_bConnected = false;
                String message = excp.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + excp.GetMessage(), excp);
            }



		}
        #endregion Interfaces Implementation
        /// <summary>
        /// Every connect method calls this before rebuilding and again when connecting fails. It
        /// shares the lazy TraceCurrentMethod pattern of the operations.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                // The factory is closed only when a proxy exists. With no proxy, the method only
                // clears m_bConnected and calls the base Dispose.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // Close lets WCF shut the factory down in order. If it throws
                            // CommunicationException or TimeoutException, the factory is aborted
                            // instead; any other exception from Close leaves this method before
                            // the fields are cleared.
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
                        // With the factory reference cleared, a second Dispose or the next connect
                        // finds nothing left to close.
                        m_channelFactory = null;
                    }

                    m_proxy = null;
                }
                // m_authBehavior is left as it is, so a later parameterless CheckConnection still
                // reattaches the last InitConnection behavior.
                m_bConnected = false;
                base.Dispose();
            }
        }
	}
    #endregion ZalviroGroupsManagement
}
