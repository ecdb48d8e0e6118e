/*
 * Exposes the rights service to COM clients. Each IRightsManagement call is forwarded over a WCF
 * net.tcp channel to a local endpoint, and the returned contract objects are converted into
 * driver-side right types. Every operation shares one proxy and its channel factory. The
 * m_bConnected flag gates them: when it is false, a call first builds a channel through the
 * parameterless CheckConnection. InitConnection should come first, because it stores the
 * authentication behavior that later reconnects put back on the endpoint. Any failure in an
 * operation clears the flag and is rethrown as an Exception that names the method, so the next
 * call tears down the old channel and opens a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver;
using ZalviRo.Driver.WCF;

using ZalviRo.Driver.WCF.Secure;

using System.ServiceModel;
using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The GuidAttribute fixes the class's COM CLSID and ComVisible exposes it, so COM clients can
    /// create the class and call its IRightsManagement members directly; clients registered against
    /// this GUID depend on it staying the same.
    /// </summary>
    [Guid("92123375-3093-4711-95F7-B1DF92C3F850")]
    [ComVisible(true)]
    public class ZalviroRightsManagement : ZalviRoDriverInteropDisposableBase, IRightsManagement 
    {
        /// <summary>
        /// This is the factory that built m_proxy. Dispose closes it, and closing it also closes
        /// the channel behind the proxy. It is passed by ref to Common.OpenChannel, so that helper
        /// is able to reassign it.
        /// </summary>
        private ChannelFactory<IRights> m_channelFactory = null;
        /// <summary>
        /// This proxy is shared by every operation. A non-null value means a channel exists, and
        /// each connect method tears it down through Dispose before making a new one.
        /// </summary>
        private IRights m_proxy = null;

        /// <summary>
        /// This stays false until a connection method completes, and turns false when the channel
        /// faults or a call fails. Every operation checks it and connects lazily when it is false.
        /// </summary>
        protected Boolean m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted or failed channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Opens a fresh channel with no authentication behavior. Unlike the other two connect
        /// methods, it also sets m_authBehavior to null, so later automatic reconnects through the
        /// parameterless overload also go without identity headers until InitConnection runs again.
        /// </summary>
        public void CheckConnection(string dvUser )
        {
            // The flag is cleared before anything else, so if a step below throws, operations
            // still see the instance as disconnected and try to connect on their next call.
            this.m_bConnected = false;
            m_authBehavior = null;
            // Dispose tears down the existing channel, resets m_bConnected and runs the base
            // disposal. It does not touch m_authBehavior.
            if (m_proxy != null)
                this.Dispose();

            try
            {
                // Each connect builds a brand new binding and factory. Between channels, only the
                // stored authentication behavior carries over.
                NetTcpBinding tcpBinding = new NetTcpBinding();


                // Set the maximum message size to the largest allowed value
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                // For request-reply calls, SendTimeout bounds the whole call including its reply.
                // A stalled service call therefore ends in a TimeoutException after this interval,
                // and the operation's catch wraps that exception.
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();

                // The port comes back nullable. If no port is returned, .Value throws
                // InvalidOperationException, and the catch turns that into a
                // ZalviRoDriverException.
                int? intPortZalviRo = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddr = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Rights", intPortZalviRo.Value));
                // No endpoint behavior is added to this factory, so calls over this channel carry
                // no identity headers.
                m_channelFactory = new ChannelFactory<IRights>(tcpBinding, endpointAddr);

                // OpenChannel takes the factory by ref and returns the proxy. The Faulted handler
                // only clears the flag; the broken proxy stays in m_proxy until the next operation
                // sees the flag and CheckConnection disposes it.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // The failure is rethrown as a ZalviRoDriverException with the original as its
                // inner exception. m_bConnected is still false here, so the next operation
                // retries.
                this.Dispose();
                // When this is thrown, Dispose has already dropped the proxy and factory, so the
                // instance is back in its unconnected state.
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind DAL Service", ex);
            }
            // This line is reached only when the whole try block succeeded. It is the single point
            // in this method that marks the instance usable.
            this.m_bConnected = true;


        }
        /// <summary>
        /// Every operation takes this reconnect path when m_bConnected is false. It builds the same
        /// binding and loopback endpoint as the public overloads, then reattaches the behavior
        /// InitConnection last stored. A channel rebuilt after a fault or a failed call therefore
        /// keeps the caller's identity headers. On failure it throws ZalviRoDriverException, which
        /// the calling operation wraps again.
        /// </summary>
        protected void CheckConnection()
        {
            this.m_bConnected = false;
            // If the previous channel faulted, its proxy is still referenced here. Dispose closes
            // the factory and falls back to Abort when Close fails with a communication or timeout
            // error.
            if (m_proxy != null)
                this.Dispose();

            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                

                // Set the maximum message size to the largest allowed value
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();

                int? intPortZalviRo = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddr = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Rights", intPortZalviRo.Value));
                m_channelFactory = new ChannelFactory<IRights>(tcpBinding, endpointAddr);
                // The same behavior instance is added to each new factory. When m_authBehavior is
                // null, the channel carries no authentication headers. That happens when
                // InitConnection never reached the point of storing a behavior, or when
                // CheckConnection(string) cleared it.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);

                // Opened only after the behavior is in place, because a behavior has to be on the
                // endpoint before the channel is created in order to affect its messages.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Dispose leaves m_authBehavior in place, so a later retry still reattaches it.
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind DAL Service", ex);
            }
            // Operations use m_proxy right after this returns. When it throws instead, they never
            // reach the proxy, and their catch wraps the ZalviRoDriverException.
            this.m_bConnected = true;


        }
        /// <summary>
        /// Connects with the caller's identity. The dvUser and cnxId values go into a
        /// ZalviRoAuthentBehavior on the endpoint. Call this before any operation: operations
        /// reconnect on their own only while m_bConnected is false, and that path builds the
        /// channel with this behavior.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {

            // Cleared before teardown and setup, so a failure anywhere below leaves operations
            // reconnecting on their next call.
            this.m_bConnected = false;
            if (m_proxy != null)
                this.Dispose();

            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();


                // Set the maximum message size to the largest allowed value
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();

                // If the port read or .Value throws here, m_authBehavior keeps any behavior from
                // an earlier InitConnection, because it is overwritten only further down.
                int? intPortZalviRo = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddr = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Rights", intPortZalviRo.Value));
                m_channelFactory = new ChannelFactory<IRights>(tcpBinding, endpointAddr);

                // Add authent behavior to add authent headers
                ZalviRo.Driver.Service.ZalviRoAuthentBehavior auth = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(dvUser, cnxId);
                // Attached before OpenChannel so that every message on this channel carries the
                // dvUser and cnxId headers from the first call onward.
                this.m_channelFactory.Endpoint.Behaviors.Add(auth);
                // Stored before the channel is opened. Even if OpenChannel fails, the next
                // automatic reconnect through CheckConnection() already uses the new dvUser and
                // cnxId.
                m_authBehavior = auth;

                // The proxy comes from the factory that now carries the authentication behavior.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // The failed factory is released, but m_authBehavior was already set and Dispose
                // does not clear it.
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind DAL Service", ex);
            }
            // Set only after the channel is open with the new identity.
            this.m_bConnected = true;
        }

        // public IRightsManagement Members
        public IZalviRoRightInfos[] GetAllRights(string company)
        {
            // Returns every right defined for company, converted from the service's contract
            // objects into ZalviRoRightInfos.
            try
            {
                // The using statement accepts a null resource, so when TraceCallMode is None no
                // trace object is created or disposed. Otherwise the TraceCurrentMethod is
                // disposed as control leaves the block, whether by return or by exception. The
                // same wrapper opens every operation and Dispose.
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    // When m_bConnected is false this runs the parameterless CheckConnection,
                    // which builds a channel with InitConnection's authentication behavior. So if
                    // InitConnection was never called, operations run without the caller's
                    // identity headers.
                    if (!m_bConnected)
                        CheckConnection();

                    // Each contract object is copied into a new ZalviRoRightInfos with five
                    // fields: RightID, RightName, Description, ResourcesType and ResourcesTypeStr.
                    // For a reply of three items, the result is a three-element array in the same
                    // order.
                    List<ZalviRoRightInfos> rightsLst = new List<ZalviRoRightInfos>();
                    // A null reply makes GetLength throw NullReferenceException, which is wrapped
                    // below like any other failure. An empty reply gives an empty array.
                    ZalviRoRightInfos_wcf[] arrRights = m_proxy.GetAllRights(company);

                    ZalviRoRightInfos_wcf m;
                    // GetLength(0) on this one-dimensional array equals its Length, so the loop
                    // visits every element once.
                    int size = arrRights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = arrRights[i];
                        // A null element in the reply throws here on m.RightID and fails the whole
                        // call; no partial list is returned.
                        rightsLst.Add(new ZalviRoRightInfos(m.RightID, m.RightName, m.Description, m.ResourcesType, m.ResourcesTypeStr));
                    }


                    // The list holds the concrete type. ToArray yields ZalviRoRightInfos[], which
                    // array covariance lets the method return as IZalviRoRightInfos[].
                    IZalviRoRightInfos[] rights = rightsLst.ToArray();
                    return rights;
                }
           
            }
            catch (Exception ex)
            {
                // The flag is cleared on any failure, including a service-side error over a
                // healthy channel, so the next operation disposes this channel and opens a new
                // one.
                m_bConnected = false;
                // Every failure is rethrown as a plain Exception whose message starts with this
                // method and type name. That includes a ZalviRoDriverException from the
                // connection setup. The original exception stays as InnerException.
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Fetches one right by name and copies it into a ZalviRoRightInfos. If the service returns
        /// null, reading right.RightID throws NullReferenceException, and the caller gets the
        /// wrapped Exception rather than null.
        /// </summary>
        public IZalviRoRightInfos GetRightInfos(string company, string rightName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Connection setup has already run, so m_proxy is non-null here unless
                    // CheckConnection threw.
                    ZalviRoRightInfos_wcf right = m_proxy.GetRightInfos( company,  rightName);

                    // Uses the same five-field copy as GetAllRights, so both methods give the
                    // caller identical shapes.
                    return new ZalviRoRightInfos(right.RightID, right.RightName, right.Description, right.ResourcesType, right.ResourcesTypeStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                // The wrapped message starts with this method and type name, followed by the text
                // GetMessage builds from the original exception, which stays as InnerException.
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Passes the service's Boolean answer for whether rightID exists in company through
        /// unchanged. Only connection and call failures are translated.
        /// </summary>
        public Boolean RightIDExists(string company, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // A false result is a normal return and leaves m_bConnected set. Only an
                    // exception clears it.
                    return m_proxy.RightIDExists(company, rightID);
               
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Works like GetRightInfos but is keyed by the numeric ID. A null reply surfaces as a
        /// wrapped NullReferenceException.
        /// </summary>
        public IZalviRoRightInfos GetRightInfosByID(string company, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    ZalviRoRightInfos_wcf right = m_proxy.GetRightInfosByID(company, rightID);

                    // The five fields are copied in the same order as in GetRightInfos.
                    return new ZalviRoRightInfos(right.RightID, right.RightName, right.Description, right.ResourcesType, right.ResourcesTypeStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Forwards the four strings to the service exactly as given. Nothing is validated or
        /// converted on this side, so any rejection comes back as an exception from the call and
        /// clears the connection flag.
        /// </summary>
        public void AddNewRight(string company, string rightName, string action, string resources)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returns nothing. Success is only the absence of an exception.
                    m_proxy.AddNewRight(company, rightName, action, resources);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Forwards an explicit rightID together with name, description and resource type. The
        /// resource type is sent as a string here, while the read methods return both ResourcesType
        /// and ResourcesTypeStr.
        /// </summary>
        public void RestoreRight(string company, int rightID, string rightName, string rightDesc, string rightResType)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Like AddNewRight, this has no return value; a failure surfaces only as the
                    // wrapped exception.
                    m_proxy.RestoreRight(company, rightID, rightName, rightDesc, rightResType);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }


        /// <summary>
        /// Returns the rights assigned to users across the whole company. Each result carries the
        /// company, item ID, action and resources the service sent.
        /// </summary>
        public IZalviRoRight[] GetAllUsersRights(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight> rightsLst = new List<ZalviRoRight>();
                    // This is the same mapping as in GetAllRights, but into ZalviRoRight with
                    // company, item and resources fields. A null array throws and is wrapped; an
                    // empty array gives an empty result.
                    ZalviRoRight_wcf[] arrRights = m_proxy.GetAllUsersRights(company);

                    ZalviRoRight_wcf m;
                    int size = arrRights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = arrRights[i];
                        // Seven fields are copied in constructor order. The same copy appears in
                        // every method that returns ZalviRoRight, so a field added to the contract
                        // has to be added to each of them.
                        rightsLst.Add(new ZalviRoRight(m.RightID, m.RightName, m.Company, m.ItemID, m.Action, m.Resources, m.ResourcesStr));
                    }


                    // As with GetAllRights, array covariance lets the concrete ZalviRoRight[] be
                    // returned as IZalviRoRight[].
                    IZalviRoRight[] rights = rightsLst.ToArray();
                    return rights;
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Per-user form of GetAllUsersRights, with the same seven-field copy limited by the
        /// service to one user. A null reply throws and is wrapped; an empty one returns an empty
        /// array.
        /// </summary>
        public IZalviRoRight[] GetUserAllRights(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight> rightsLst = new List<ZalviRoRight>();
                    // The user string goes to the service as given; nothing on this side checks
                    // that the user exists.
                    ZalviRoRight_wcf[] arrRights = m_proxy.GetUserAllRights(company, user);

                    ZalviRoRight_wcf m;
                    int size = arrRights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = arrRights[i];
                        rightsLst.Add(new ZalviRoRight(m.RightID, m.RightName, m.Company, m.ItemID, m.Action, m.Resources, m.ResourcesStr));
                    }


                    IZalviRoRight[] rights = rightsLst.ToArray();
                    return rights;
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Asks the service whether user has rightID defined in company, and passes the Boolean
        /// through.
        /// </summary>
        public Boolean UserRightByIDIsDefined(string company, string user, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // As with RightIDExists, a false answer is an ordinary result and does not
                    // affect the connection flag.
                    return m_proxy.UserRightByIDIsDefined(company, user, rightID);
            
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Fetches one of a user's rights by ID. A null reply throws on right.RightID and is
        /// wrapped.
        /// </summary>
        public IZalviRoRight GetUserRightByID(string company, string user, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    ZalviRoRight_wcf right = m_proxy.GetUserRightByID(company, user, rightID);

                    // Uses the same seven-field copy as the array-returning methods.
                    return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// By-name counterpart of GetUserRightByID, with the same copy and the same null behavior.
        /// </summary>
        public IZalviRoRight GetUserRight(string company, string user, string rightName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The right is looked up by rightName rather than ID; the returned object
                    // still carries the RightID the service assigned.
                    ZalviRoRight_wcf right = m_proxy.GetUserRight(company, user, rightName);

                    return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Sends one right assignment for user by name, with action and resources passed as
        /// strings.
        /// </summary>
        public void SetUserRight(string company, string user, string rightName, string rightAction, string rightRessources)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Whether this creates or replaces the assignment is up to the service; this
                    // side only forwards the call.
                    m_proxy.SetUserRight(company, user, rightName, rightAction, rightRessources);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// ID-based counterpart of SetUserRight.
        /// </summary>
        public void SetUserRightByID(string company, string user, int rightID, string rightAction, string rightRessources)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The same five arguments are forwarded, with rightID in place of the name.
                    m_proxy.SetUserRightByID(company, user, rightID, rightAction, rightRessources);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Converts the caller's rights to contract objects and sends them in one call. A null
        /// rights array throws NullReferenceException at GetLength after the channel is already
        /// open, and like any failure it clears m_bConnected.
        /// </summary>
        public void SetUserRights(string company, string user, IZalviRoRight[] rights)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight_wcf> rightsLst = new List<ZalviRoRight_wcf>();

                    ZalviRoRight_wcf right;
                    IZalviRoRight m;
                    int size = rights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = rights[i];
                        // Each element gets a new contract object, so the caller's objects are
                        // never handed to the proxy. Only RightName, Action and Resources are
                        // copied; the other fields keep whatever the default constructor gives.
                        // For two input rights, two contract objects go out in input order.
                        right = new ZalviRoRight_wcf();
                        right.RightName = m.RightName;
                        right.Action = m.Action;
                        right.Resources = m.Resources;
                        rightsLst.Add(right);
                    }


                    // All rights travel in a single service call; the loop above does not send
                    // anything itself.
                    m_proxy.SetUserRights(company, user, rightsLst.ToArray());
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Returns the service's Boolean result for removing the named right from user.
        /// </summary>
        public Boolean RemoveUserRight(string company, string user, string rightName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result is passed through, so the meaning of false is whatever the
                    // service reports.
                    return m_proxy.RemoveUserRight(company, user, rightName);
               
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// ID-based counterpart of RemoveUserRight, with the same pass-through result.
        /// </summary>
        public Boolean RemoveUserRightByID(string company, string user, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.RemoveUserRightByID(company, user, rightID);
               
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Forwards the company and user strings to the service's reset operation. Nothing on this
        /// side reads or changes rights beforehand.
        /// </summary>
        public void ResetUserRights(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returns nothing. Success is only the absence of an exception.
                    m_proxy.ResetUserRights(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Group counterpart of GetAllUsersRights, with the same seven-field copy and the same null
        /// and empty handling.
        /// </summary>
        public IZalviRoRight[] GetAllGroupsRights(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight> rightsLst = new List<ZalviRoRight>();
                    // The reply covers every group in company; an empty array comes back as an
                    // empty result.
                    ZalviRoRight_wcf[] arrRights = m_proxy.GetAllGroupsRights(company);

                    ZalviRoRight_wcf m;
                    int size = arrRights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = arrRights[i];
                        rightsLst.Add(new ZalviRoRight(m.RightID, m.RightName, m.Company, m.ItemID, m.Action, m.Resources, m.ResourcesStr));
                    }


                    IZalviRoRight[] rights = rightsLst.ToArray();
                    return rights;
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Returns the rights of one group, and the result array keeps the service's order.
        /// </summary>
        public IZalviRoRight[] GetGroupAllRights(string company, string groupName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight> rightsLst = new List<ZalviRoRight>();
                    // A null reply throws at GetLength and is wrapped by the catch below.
                    ZalviRoRight_wcf[] arrRights = m_proxy.GetGroupAllRights(company, groupName);

                    ZalviRoRight_wcf m;
                    int size = arrRights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = arrRights[i];
                        rightsLst.Add(new ZalviRoRight(m.RightID, m.RightName, m.Company, m.ItemID, m.Action, m.Resources, m.ResourcesStr));
                    }


                    IZalviRoRight[] rights = rightsLst.ToArray();
                    return rights;
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Fetches one group right by name. A null reply throws on right.RightID and is wrapped
        /// rather than returned as null.
        /// </summary>
        public IZalviRoRight GetGroupRight(string company, string groupName, string rightName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    ZalviRoRight_wcf right = m_proxy.GetGroupRight(company, groupName, rightName);

                    // Uses the same seven-field copy as GetUserRight, so user and group results
                    // have the same shape.
                    return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Passes the service's Boolean answer for whether groupName has rightID defined through
        /// unchanged.
        /// </summary>
        public Boolean GroupRightByIDIsDefined(string company, string groupName, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.GroupRightByIDIsDefined(company, groupName, rightID);
               
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// ID-based counterpart of GetGroupRight, with the same null behavior.
        /// </summary>
        public IZalviRoRight GetGroupRightByID(string company, string groupName, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    ZalviRoRight_wcf right = m_proxy.GetGroupRightByID(company, groupName, rightID);

                    // The seven fields are copied in the same order as in GetGroupRight.
                    return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Sends one right assignment for a group by name, with action and resources as strings.
        /// </summary>
        public void SetGroupRight(string company, string groupName, string rightName, string rightAction, string rightResources)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The strings are forwarded exactly as received, with no checks on this side.
                    m_proxy.SetGroupRight(company, groupName, rightName, rightAction, rightResources);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// ID-based counterpart of SetGroupRight.
        /// </summary>
        public void SetGroupRightByID(string company, string groupName, int rightID, string rightAction, string rightResources)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The same five arguments are forwarded, with rightID in place of the name.
                    m_proxy.SetGroupRightByID(company, groupName, rightID, rightAction, rightResources);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Group counterpart of SetUserRights, with the same three-field copy of RightName, Action
        /// and Resources and the same failure on a null array.
        /// </summary>
        public void SetGroupRights(string company, string groupName, IZalviRoRight[] rights)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoRight_wcf> rightsLst = new List<ZalviRoRight_wcf>();

                    ZalviRoRight_wcf right;
                    IZalviRoRight m;
                    int size = rights.GetLength(0);
                    for (int i = 0; i < size; i++)
                    {
                        m = rights[i];
                        // Each element gets its own contract object, so the caller's objects are
                        // never passed to the proxy.
                        right = new ZalviRoRight_wcf();
                        right.RightName = m.RightName;
                        right.Action = m.Action;
                        right.Resources = m.Resources;
                        rightsLst.Add(right);
                    }


                    // The whole list is sent in one call, after the conversion loop has finished.
                    m_proxy.SetGroupRights(company, groupName, rightsLst.ToArray());
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// Returns the service's Boolean result for removing the named right from the group.
        /// </summary>
        public Boolean RemoveGroupRight(string company, string groupName, string rightName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.RemoveGroupRight(company, groupName, rightName);
               
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }
        /// <summary>
        /// ID-based counterpart of RemoveGroupRight, with the same pass-through result.
        /// </summary>
        public Boolean RemoveGroupRightByID(string company, string groupName, int rightID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.RemoveGroupRightByID(company, groupName, rightID);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Forwards the company and group name strings to the service's reset operation.
        /// </summary>
        public void ResetGroupRights(string company, string groupName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returns nothing. Success is only the absence of an exception.
                    m_proxy.ResetGroupRights(company, groupName);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }


        // public IZalviRoDriverInteropDisposable Members
        public override void Dispose()
        {
            // Serves as end-of-life cleanup and also as the teardown step each connect method runs
            // before building a new channel, so base.Dispose runs on every reconnect as well.
            using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                // Clean Proxy
                if (m_proxy != null)
                {
                    // The factory is released only while a proxy exists, because the connect
                    // methods always set both together on success.
                    if (m_channelFactory != null)
                    {
                        // Gestion libération VIA m_channelFactory
                        try
                        {
                            // Closing the factory also closes the channel it created for m_proxy,
                            // so the proxy is not closed separately.
                            m_channelFactory.Close();
                        }
                        catch (System.ServiceModel.CommunicationException)
                        {
                            // Close on a faulted factory throws a CommunicationException, so Abort
                            // is used to release it without the graceful close.
                            m_channelFactory.Abort();
                        }
                        catch (System.TimeoutException)
                        {
                            // A Close that runs past its timeout is aborted the same way.
                            m_channelFactory.Abort();
                        }
                        m_channelFactory = null;
                    }
                    // Both references are now null, so a later connect method or Dispose finds no
                    // channel to tear down.
                    m_proxy = null;
                }

                // Cleared even when there was no proxy, so the flag never claims a connection
                // after Dispose. m_authBehavior is left alone, which is what lets reconnects keep
                // the caller's identity.
                m_bConnected = false;
                base.Dispose();
            }
        }
    }
}
