/*
 * Acts as a COM-exposed client for the local groups service over a WCF named pipe. The connect
 * methods build a ChannelFactory and a proxy, which every other member shares through m_pipeProxy,
 * and m_bConnected records whether that setup succeeded. Each group, DDI-path and menu method
 * first connects on demand when the flag is false. It then forwards its arguments to the proxy,
 * converting service records to or from the interop types where the signatures differ. Dispose
 * closes the factory and drops both references. Each connect method calls Dispose first when a
 * proxy already exists, so reconnecting replaces the channel rather than leaving the old factory
 * open.
 */
namespace ZalviRo.Driver.Interop.Secure
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.ServiceModel;

	/// <summary>
	/// The channel factory is closed only by Dispose, which the connect methods also call before
	/// replacing the factory.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("34F943F9-3116-4CF5-A1D9-69E1F663BF83")]
	public class ZalviroGroupsManagement : IGroupsManagement, IDisposable
	{
		#region IGroupsManagement Members
		/// <summary>
		/// dvUser is accepted but never read, so this behaves like the protected overload and opens
		/// a channel with no authentication behavior. InitConnection is the overload that attaches
		/// the user.
		/// </summary>
		public void CheckConnection(string dvUser)
		{
			// The flag is cleared first, so a failure below leaves the object marked unconnected
			// and the next service call tries to connect again.
			m_bConnected = false;

			// Releases the earlier factory before a new one is built. Without this, the old pipe
			// factory would stay open.
			if (m_pipeProxy != null)
			{
				Dispose();
			}

			try
			{
				NetNamedPipeBinding _PipeBinding = new NetNamedPipeBinding();
				// Int32.MaxValue (2,147,483,647 bytes) raises the binding's default limit of
				// 65,536 bytes, so large replies such as full group or link lists are not
				// rejected.
				_PipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
				// TimeSpan(0, 0, 20) gives each send 20 seconds to complete.
				_PipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

				EndpointAddress _EndpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Groups");

				m_pipeFactory = new ChannelFactory<WCF.Secure.IGroups>(_PipeBinding, _EndpointAddress);
				// CreateChannel opens the factory but does not contact the service, so a pipe that
				// is not listening surfaces on the first proxy call rather than here.
				m_pipeProxy = m_pipeFactory.CreateChannel();
			}
			catch (Exception ex)
			{
				Dispose();

				// The original exception is kept as the inner exception of the
				// ZalviRoDriverException.
				throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam Reporting DAL Service", ex);
			}

			m_bConnected = true;
		}

		/// <summary>
		/// Every service method below uses this for its on-demand connect. It does the same steps
		/// as the public overload, so a channel opened here has no authentication behavior.
		/// </summary>
		protected void CheckConnection()
		{
			m_bConnected = false;

			if (m_pipeProxy != null)
			{
				Dispose();
			}

			try
			{
				NetNamedPipeBinding _PipeBinding = new NetNamedPipeBinding();
				_PipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
				_PipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

				EndpointAddress _EndpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Groups");

				m_pipeFactory = new ChannelFactory<WCF.Secure.IGroups>(_PipeBinding, _EndpointAddress);
				m_pipeProxy = m_pipeFactory.CreateChannel();
			}
			catch (Exception ex)
			{
				Dispose();

				throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam Reporting DAL Service", ex);
			}

			m_bConnected = true;
		}

		/// <summary>
		/// This is the only connect method that adds a ZalviRoAuthentBehavior built from dvUser and
		/// cnxId, so every call on the resulting proxy goes out with that behavior.
		/// </summary>
		public void InitConnection(string dvUser, string cnxId)
		{
			m_bConnected = false;

			if (m_pipeProxy != null)
			{
				Dispose();
			}

			try
			{
				NetNamedPipeBinding _PipeBinding = new NetNamedPipeBinding();
				_PipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
				_PipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

				EndpointAddress _EndpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Groups");

				m_pipeFactory = new ChannelFactory<WCF.Secure.IGroups>(_PipeBinding, _EndpointAddress);

				// The factory opens on its first CreateChannel, and its endpoint behaviors are
				// fixed from then on. The behavior therefore has to be added before the channel is
				// created.
				Service.ZalviRoAuthentBehavior _Behavior = new Service.ZalviRoAuthentBehavior(dvUser, cnxId);
				m_pipeFactory.Endpoint.Behaviors.Add(_Behavior);

				m_pipeProxy = m_pipeFactory.CreateChannel();
			}
			catch (System.Exception ex)
			{
				Dispose();

				throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam Reporting DAL Service", ex);
			}

			m_bConnected = true;
		}

		/// <summary>
		/// Converts the service records into local ZalviRoGroup objects so that COM callers get
		/// interop types. An empty result gives an empty array.
		/// </summary>
		public IZalviRoGroup[] GetGroups(string company)
		{
			try
			{
				// If no connect method has succeeded, this falls back to the parameterless
				// CheckConnection, and the channel then carries no authentication behavior. Every
				// method below opens with the same check.
				if (!m_bConnected) CheckConnection();

				List<ZalviRoGroup> _Groups = new List<ZalviRoGroup>();

				foreach (WCF.Secure.ZalviRoGroup_wcf _Group in m_pipeProxy.GetGroups(company))
				{
					// The order of the service result is kept. For example, three service records
					// give a three-element array in the same order.
					_Groups.Add(new ZalviRoGroup(_Group.GroupCompany, _Group.GroupName, _Group.GroupDescription, _Group.IsSuperAdmin, _Group.IsActive));
				}

				return _Groups.ToArray();
			}
			catch (Exception exp)
			{
				// Any failure, including a ZalviRoDriverException from the on-demand connect, is
				// thrown on to the caller. Every method below handles errors the same way.
				string err = exp.Message;
				throw exp;
			}
		}

		public string[] GetActiveGroups(string company)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GetActiveGroups(company);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public IZalviRoGroup GetGroup(string company, string groupName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				WCF.Secure.ZalviRoGroup_wcf _Group = m_pipeProxy.GetGroup(company, groupName);

				// If the service returns a null record, these property reads throw
				// NullReferenceException, which the catch passes on.
				return new ZalviRoGroup(_Group.GroupCompany, _Group.GroupName, _Group.GroupDescription, _Group.IsSuperAdmin, _Group.IsActive);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public bool GroupExists(string company, string groupName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GroupExists(company, groupName);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				m_pipeProxy.AddNewGroup(company, groupName, bActive, bAdmin, description);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void UpdateGroup(string company, string groupname, IZalviRoGroup zalviroGroup)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				WCF.Secure.ZalviRoGroup_wcf group;
				// The interop object's GroupID is copied into the record's GroupName, and its
				// GroupCompany is copied as well. The company and groupname arguments are passed
				// to the service separately from the record.
				group = new WCF.Secure.ZalviRoGroup_wcf();
				group.GroupCompany = zalviroGroup.GroupCompany;
				group.GroupName = zalviroGroup.GroupID;
				group.GroupDescription = zalviroGroup.GroupDescription;
				group.IsSuperAdmin = zalviroGroup.IsSuperAdmin;
				group.IsActive = zalviroGroup.IsActive;
				m_pipeProxy.UpdateGroup(company, groupname, group);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void UpdateGroup(string company, string groupname, string newGroupname, string description, bool IsActive, bool IsAdmin)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				WCF.Secure.ZalviRoGroup_wcf group;
				group = new WCF.Secure.ZalviRoGroup_wcf();
				// newGroupname goes into the record while groupname is passed as a separate
				// argument, so the two may differ. GroupCompany is taken from the company
				// argument.
				group.GroupName = newGroupname;
				group.GroupCompany = company;
				group.GroupDescription = description;
				group.IsSuperAdmin = IsAdmin;
				group.IsActive = IsActive;

				m_pipeProxy.UpdateGroup(company, groupname, group);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public bool RemoveGroup(string company, string groupName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.RemoveGroup(company, groupName);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public ICnDDDIPath[] GetGroupDDIPaths(string company, string groupName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				List<CnDDDIPath> _DDIPaths = new List<CnDDDIPath>();

				foreach (WCF.Secure.CnDDDIPath_wcf _DDIPath in m_pipeProxy.GetGroupDDIPaths(company, groupName))
				{
					// All four service fields are copied, including GroupName.
					_DDIPaths.Add(new CnDDDIPath(_DDIPath.Company, _DDIPath.GroupName, _DDIPath.DDIAlias, _DDIPath.DDIPath));
				}

				return _DDIPaths.ToArray();
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public IZalviRoGroupDDIPathLnk[] GetAllGroupDDIPathLinks(string company, bool bIncludeInternalDDIs)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				List<ZalviRoGroupDDIPathLnk> _GroupDDIPathLnk = new List<ZalviRoGroupDDIPathLnk>();

				foreach (WCF.Secure.CnDDDIPath_wcf _DDIPath in m_pipeProxy.GetAllGroupDDIPathLnks(company, bIncludeInternalDDIs))
				{
					// Builds the link from the same CnDDDIPath_wcf record type as
					// GetGroupDDIPaths, but returns a different interop type.
					_GroupDDIPathLnk.Add(new ZalviRoGroupDDIPathLnk(_DDIPath.Company, _DDIPath.GroupName, _DDIPath.DDIAlias, _DDIPath.DDIPath));
				}

				return _GroupDDIPathLnk.ToArray();
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				m_pipeProxy.AddDDIPathToGroup(company, groupName, DDIAlias, DDIPath);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.RemoveDDIPathFromGroup(company, groupName, DDIAlias, DDIPath);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void SetGroupDDIPaths(string company, string groupName, ICnDDDIPath[] ddiPaths)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				List<WCF.Secure.CnDDDIPath_wcf> _DDIPaths = new List<WCF.Secure.CnDDDIPath_wcf>();

				// A null ddiPaths array makes this foreach throw NullReferenceException. An empty
				// array sends an empty array to the service.
				foreach (ICnDDDIPath _DDIPath in ddiPaths)
				{
					// Only Company, DDIAlias and DDIPath are copied. The record's GroupName stays
					// unset, and the group goes to the service as the groupName argument.
					WCF.Secure.CnDDDIPath_wcf _DDIP = new WCF.Secure.CnDDDIPath_wcf();

					_DDIP.Company = _DDIPath.Company;
					_DDIP.DDIAlias = _DDIPath.DDIAlias;
					_DDIP.DDIPath = _DDIPath.DDIPath;

					_DDIPaths.Add(_DDIP);
				}

				m_pipeProxy.SetGroupDDIPaths(company, groupName, _DDIPaths.ToArray());
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public string[] GetGroupMenus(string company, string groupName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GetGroupMenus(company, groupName);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public string[] GetMenuGroups(string company, int menuID)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GetMenuGroups(company, menuID);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public IZalviRoGroupMenuLnk[] GetAllGroupMenuLinks(string company)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				List<ZalviRoGroupMenuLnk> _GroupMenus = new List<ZalviRoGroupMenuLnk>();

				foreach (WCF.Secure.ZalviRoGroupMenuLnk_wcf _GroupMenu in m_pipeProxy.GetAllGroupMenuLnks(company))
				{
					// Company, GroupName and MenuID are passed to the constructor in that order.
					_GroupMenus.Add(new ZalviRoGroupMenuLnk(_GroupMenu.Company, _GroupMenu.GroupName, _GroupMenu.MenuID));
				}

				return _GroupMenus.ToArray();
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void SetGroupMenus(string company, string groupName, string[] groups)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				// The array named groups is forwarded to the service as it is.
				m_pipeProxy.SetGroupMenus(company, groupName, groups);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		/// <summary>
		/// Menus are linked by name here and by numeric id in AddMenuByIDToGroup. The remove
		/// methods follow the same split.
		/// </summary>
		public void AddMenuToGroup(string company, string groupName, string menuName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				m_pipeProxy.AddMenuToGroup(company, groupName, menuName);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void AddMenuByIDToGroup(string company, string groupName, int menuID)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				m_pipeProxy.AddMenuByIDToGroup(company, groupName, menuID);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public void RestoreMenuLink(string company, string groupID, int menuID)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				m_pipeProxy.RestoreMenuLink(company, groupID, menuID);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public bool RemoveMenuFromGroup(string company, string groupName, string menuName)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.RemoveMenuFromGroup(company, groupName, menuName);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.RemoveMenuByIDFromGroup(company, groupName, menuID);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public string[] GetGroupsWithNoDataAccess(string company)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GetGroupsWithNoDataAccess(company);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}

		public string[] GetGroupsWithNoUser(string company)
		{
			try
			{
				if (!m_bConnected) CheckConnection();

				return m_pipeProxy.GetGroupsWithNoUser(company);
			}
			catch (Exception exp)
			{
				string err = exp.Message;
				throw exp;
			}
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Closes the factory, which also closes the channels it created, then clears both
		/// references. It does nothing when no proxy exists, and it does not change m_bConnected.
		/// </summary>
		public void Dispose()
		{
			if (m_pipeProxy != null)
			{
				if (m_pipeFactory != null)
				{
					try
					{
						// Close attempts an orderly shutdown. If the pipe has faulted or times
						// out, Abort tears it down at once, so Dispose does not throw those two
						// exception types.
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

					// Cleared so the next connect builds a fresh factory.
					m_pipeFactory = null;
				}

				m_pipeProxy = null;
			}
		}
		#endregion

		/// <summary>
		/// Owns the pipe; the connect methods create it and Dispose closes it.
		/// </summary>
		private ChannelFactory<WCF.Secure.IGroups> m_pipeFactory;
		/// <summary>
		/// This proxy comes from m_pipeFactory and is shared by every service method. A null value
		/// means no channel exists.
		/// </summary>
		private WCF.Secure.IGroups m_pipeProxy;
		/// <summary>
		/// Set to true only at the end of a successful connect. Service methods that find it false
		/// connect before they use the proxy.
		/// </summary>
		protected bool m_bConnected;
	}
}
