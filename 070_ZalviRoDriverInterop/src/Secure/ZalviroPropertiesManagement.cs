using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Reflection;
using ZalviRo.Driver.Service;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.Secure;

using ZalviRo.Core.Exceptions;
using ZalviRo.Configuration;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Class ZalviroPropertiesManagement
    /// </summary>
    [Guid("26BCBEF1-C6DF-4276-9A84-F794472997F4"), ComVisible(true)]
    public class ZalviroPropertiesManagement : ZalviRoDriverInteropDisposableBase, IPropertiesManagement
    {
        /// <summary>
        /// The message used when the connection to the service fails
        /// </summary>
        private const string ZALVIRO_INTERNAL_ERROR = "An exception occured when connecting to the Fabrikam DAL Service";
        /// <summary>
        /// The property type of an encrypted AD user property
        /// </summary>
        private const int EncryptedADUserPropertyType = 6;
        /// <summary>
        /// The property type of an encrypted AD group property
        /// </summary>
        private const int EncryptedADGroupPropertyType = 7;

        /// <summary>
        /// The channel factory
        /// </summary>
        private ChannelFactory<IProperties> m_channelFactory = null;
        /// <summary>
        /// The proxy
        /// </summary>
        private IProperties m_proxy = null;
        /// <summary>
        /// The m_b connected
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Checks the connection.
        /// </summary>
        /// <param name="dvUser">The dv user.</param>
        public void CheckConnection(string dvUser)
        {
            // Clearing the flag first means that if building the channel throws, the flag stays
            // false and the next property call retries through CheckConnection. This overload
            // builds the same channel as the parameterless one, without the authentication
            // behaviour that InitConnection adds.
            m_bConnected = false;
            m_authBehavior = null;
            // Dispose closes the factory, nulls both fields and also runs the base class Dispose.
            // It is skipped when no proxy exists yet, so a first connection does no teardown.
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding l_binding = new NetTcpBinding();
                // The default limit for a received message is 65,536 bytes. Raising it to
                // Int32.MaxValue (2,147,483,647) lets large property arrays come back in one
                // reply. The cast is needed because the property is a long.
                l_binding.MaxReceivedMessageSize = Int32.MaxValue;
                // Only the send timeout is set from configuration; every other timeout keeps the
                // binding's defaults.
                l_binding.SendTimeout = Common.ReadNetworkTimeout();

                // If the port has no value, serverPort.Value throws InvalidOperationException,
                // which the catch below turns into a ZalviRoDriverException.
                int? serverPort = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress l_endPoint = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Properties", serverPort.Value));

                m_channelFactory = new ChannelFactory<IProperties>(l_binding, l_endPoint);
                // CreateChannel does not contact the service. The channel opens on its first call,
                // so a service that is down is reported by the first property method, not here. A
                // true flag therefore only means that a proxy was built.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception excp)
            {
                // Any half-built factory or proxy is released before the error is raised, so the
                // object returns to its state before a first connection.
                Dispose();
                throw new ZalviRoDriverException(ZALVIRO_INTERNAL_ERROR, excp);
            }



            // Reached only when no exception was thrown, so the flag is true exactly when
            // m_proxy holds a proxy built by this method.
            m_bConnected = true;
        }
        /// <summary>
        /// Checks the connection.
        /// </summary>
        protected void CheckConnection()
        {
            // Same steps as the overload taking a user name. Every property method calls this one
            // whenever the flag is false.
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding l_binding = new NetTcpBinding();
                l_binding.MaxReceivedMessageSize = Int32.MaxValue;
                l_binding.SendTimeout = Common.ReadNetworkTimeout();

                int? serverPort = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress l_endPoint = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Properties", serverPort.Value));

                m_channelFactory = new ChannelFactory<IProperties>(l_binding, l_endPoint);
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception excp)
            {
                // As in the other connect methods, a failure leaves both fields null and the flag
                // false, so the next property call tries again from scratch.
                Dispose();
                throw new ZalviRoDriverException(ZALVIRO_INTERNAL_ERROR, excp);
            }



            m_bConnected = true;
        }
        /// <summary>
        /// Initializes the connection.
        /// </summary>
        /// <param name="dvUser">The user name.</param>
        /// <param name="cnxId">The connexion id.</param>
        /// <returns>type</returns>
        public void InitConnection(string dvUser, string cnxId)
        {
            //If we are already connected, close the connection
            m_bConnected = false;
            // InitConnection is the only path that attaches an authentication behaviour. Once it
            // succeeds the flag is true, so the property methods reuse this channel until a call
            // fails; CheckConnection then builds a new one with the behaviour kept here.
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding l_binding = new NetTcpBinding();
                l_binding.MaxReceivedMessageSize = Int32.MaxValue;
                l_binding.SendTimeout = Common.ReadNetworkTimeout();

                int? serverPort = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress l_endPoint = new EndpointAddress(String.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Properties", serverPort.Value));

                m_channelFactory = new ChannelFactory<IProperties>(l_binding, l_endPoint);
                // The behaviour must be added before CreateChannel, because creating the channel
                // opens the factory, and an opened factory's endpoint description can no longer be
                // changed. Whatever ZalviRoAuthentBehavior does with dvUser and cnxId then
                // applies to every call made through this proxy.
                ZalviRoAuthentBehavior l_authentBehav = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(l_authentBehav);
                m_authBehavior = l_authentBehav;
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception excp)
            {
                Dispose();
                throw new ZalviRoDriverException(ZALVIRO_INTERNAL_ERROR, excp);
            }

            // Set last, after the behaviour and channel exist, so a partial setup never reports
            // itself as connected.
            m_bConnected = true;
        }

        /// <summary>
        /// Get all the properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="bModel">If true, get only the properties with a model.</param>
        /// <returns>type</returns>
        public IZalviRoProperty[] GetAllProperties(string company, bool bModel)
        {
            try
            {
                // A using statement accepts null, so no tracer is created or disposed unless call
                // tracing is on. When tracing is on, the TraceCurrentMethod instance is disposed
                // on every exit, including when an exception is thrown.
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    // A connection is built only when the flag is false. A call that fails or
                    // faults the channel clears the flag, so the next call makes it again as the
                    // same user.
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoProperty> zalviroLines = new List<ZalviRoProperty>();
                    // A null reply makes GetLength throw a NullReferenceException, which the catch
                    // below wraps. An empty array gives an empty result.
                    ZalviRoProperty_wcf[] zalviroProperties = m_proxy.GetAllProperties(company, bModel);
                    ZalviRoProperty_wcf zalviroProp;
                    ZalviRoProperty line;

                    // GetLength(0) equals Length for these one-dimensional arrays, so the range
                    // covers every index. For three properties it yields 0, 1 and 2.
                    foreach (int i in Enumerable.Range(0, zalviroProperties.GetLength(0)))
                    {
                        zalviroProp = zalviroProperties[i];
                        line = new ZalviRoProperty(zalviroProp.PropertyID, zalviroProp.PropertyCompany, zalviroProp.PropertyName, zalviroProp.PropertyType, zalviroProp.PropertyDesc, zalviroProp.PropertyValue, zalviroProp.PropertyModel);
                        // The directory attribute is copied only for the encrypted user (6) and
                        // group (7) types. For any other type PropertyADAttr keeps whatever the
                        // constructor gives it, even if the service sent one.
                        if (zalviroProp.PropertyType == EncryptedADUserPropertyType || zalviroProp.PropertyType == EncryptedADGroupPropertyType)
                            line.PropertyADAttr = zalviroProp.PropertyADAttr;
                        zalviroLines.Add(line);
                    }

                    // The caller gets a fresh array of ZalviRoProperty objects, none of which are
                    // the wire objects from the reply.
                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                // Every failure, including the ZalviRoDriverException from a failed connection,
                // is rethrown as a plain Exception. Its message starts with the method and class
                // names from BuildCalleeString, then a comma, then the original message. The
                // original exception stays reachable as InnerException.
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the properties infos.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="model">Only properties without any model or with this model.</param>
        /// <returns> array </returns>
        public IZalviRoProperty[] GetPropertiesInfos(string company, string model)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoProperty> zalviroLines = new List<ZalviRoProperty>();
                    // Same conversion as GetAllProperties. The model argument narrows the list on
                    // the service side to properties without a model or with this one.
                    ZalviRoProperty_wcf[] zalviroProperties = m_proxy.GetPropertiesInfos(company, model);
                    ZalviRoProperty_wcf zalviroProp;
                    ZalviRoProperty line;

                    foreach (int i in Enumerable.Range(0, zalviroProperties.GetLength(0)))
                    {
                        zalviroProp = zalviroProperties[i];
                        line = new ZalviRoProperty(zalviroProp.PropertyID, zalviroProp.PropertyCompany, zalviroProp.PropertyName, zalviroProp.PropertyType, zalviroProp.PropertyDesc, zalviroProp.PropertyValue, zalviroProp.PropertyModel);
                        // Same type rule as in GetAllProperties: only types 6 and 7 keep their
                        // directory attribute.
                        if (zalviroProp.PropertyType == EncryptedADUserPropertyType || zalviroProp.PropertyType == EncryptedADGroupPropertyType)
                            line.PropertyADAttr = zalviroProp.PropertyADAttr;
                        zalviroLines.Add(line);
                    }

                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the properties names.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns> array of string </returns>
        public string[] GetPropertiesNames(string company, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returned as the service sent it, with no copy. A null reply reaches the
                    // caller as null rather than as an exception, unlike the methods that build
                    // lists.
                    return m_proxy.GetPropertiesNames(company, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Migrates the model prop to secure prop.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Property name.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns> the new name of property </returns>
        public string MigrateModelPropToSecureProp(string company, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The new name comes from the service. Nothing on this side checks or changes
                    // it.
                    return m_proxy.MigrateModelPropToSecureProp(company, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the property infos.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns> the property </returns>
        public IZalviRoProperty GetPropertyInfos(string company, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // A null reply fails on the first field access below and is wrapped by the
                    // catch. A missing property therefore surfaces as an exception unless the
                    // service itself throws first.
                    ZalviRoProperty_wcf zalviroProp = m_proxy.GetPropertyInfos(company, propName, propModel);
                    ZalviRoProperty ret = new ZalviRoProperty(zalviroProp.PropertyID, zalviroProp.PropertyCompany, zalviroProp.PropertyName, zalviroProp.PropertyType, zalviroProp.PropertyDesc, zalviroProp.PropertyValue, zalviroProp.PropertyModel);
                    // Same type rule as the list methods: only types 6 and 7 keep their directory
                    // attribute.
                    if (zalviroProp.PropertyType == EncryptedADUserPropertyType || zalviroProp.PropertyType == EncryptedADGroupPropertyType)
                        ret.PropertyADAttr = zalviroProp.PropertyADAttr;

                    return ret;
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Properties exists.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns> bool for exists the property </returns>
        public bool PropertyExists(string company, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The service's answer is returned as it is. A connection or call failure
                    // throws instead of returning false.
                    return m_proxy.PropertyExists(company, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the user properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="bModel">if true; focus only to properties with a model.</param>
        /// <returns> array </returns>
        public IZalviRoProperty[] GetUserProperties(string company, string user, bool bModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoProperty> zalviroLines = new List<ZalviRoProperty>();
                    // Same conversion and same handling of null and empty replies as
                    // GetAllProperties, with the result limited to the given user.
                    ZalviRoProperty_wcf[] zalviroProperties = m_proxy.GetUserProperties(company, user, bModel);
                    ZalviRoProperty_wcf zalviroProp;
                    ZalviRoProperty line;

                    foreach (int i in Enumerable.Range(0, zalviroProperties.GetLength(0)))
                    {
                        zalviroProp = zalviroProperties[i];
                        line = new ZalviRoProperty(zalviroProp.PropertyID, zalviroProp.PropertyCompany, zalviroProp.PropertyName, zalviroProp.PropertyType, zalviroProp.PropertyDesc, zalviroProp.PropertyValue, zalviroProp.PropertyModel);
                        // Only types 6 and 7 keep their directory attribute.
                        if (zalviroProp.PropertyType == EncryptedADUserPropertyType || zalviroProp.PropertyType == EncryptedADGroupPropertyType)
                            line.PropertyADAttr = zalviroProp.PropertyADAttr;
                        zalviroLines.Add(line);
                    }

                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Properties the by ID has a user value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns> bool property value </returns>
        public bool PropertyByIDHasUserValue(string company, string user, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // False comes only from the service. Connection and call failures throw
                    // instead.
                    return m_proxy.PropertyByIDHasUserValue(company, user, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the user property by ID value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns> the property value</returns>
        public IZalviRoPropertyValue GetUserPropertyByIDValue(string company, string user, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Only the four fields the ZalviRoPropertyValue constructor takes are carried
                    // over. A null reply fails here and is wrapped below.
                    ZalviRoPropertyValue_wcf zalviroPropVal = m_proxy.GetUserPropertyByIDValue(company, user, propID);
                    return new ZalviRoPropertyValue(zalviroPropVal.PropertyID, zalviroPropVal.Company, zalviroPropVal.ItemID, zalviroPropVal.PropertyValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Removes the user property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns> bool removes the property </returns>
        public bool RemoveUserProperty(string company, string user, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result is the service's own answer. Any failure to reach the service
                    // throws rather than returning false.
                    return m_proxy.RemoveUserProperty(company, user, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Removes the user property by ID.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns> bool for a succeeded deletion </returns>
        public bool RemoveUserPropertyByID(string company, string user, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result is the service's own answer. Any failure to reach the service
                    // throws rather than returning false.
                    return m_proxy.RemoveUserPropertyByID(company, user, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the user property value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propValue">The prop value.</param>
        /// <returns> type </returns>
        public void SetUserPropertyValue(string company, string user, string propName, string propModel, string propValue)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    // The call returns nothing, so the only sign of failure is an exception.
                    m_proxy.SetUserPropertyValue(company, user, propName, propModel, propValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the user property by ID value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="propID">The prop ID.</param>
        /// <param name="propValue">The prop value.</param>
        /// <returns> type </returns>
        public void SetUserPropertyByIDValue(string company, string user, int propID, string propValue)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    // The call returns nothing, so the only sign of failure is an exception.
                    m_proxy.SetUserPropertyByIDValue(company, user, propID, propValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the user properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="user">The user.</param>
        /// <param name="properties">The properties.</param>
        /// <returns> type</returns>
        public void SetUserProperties(string company, string user, IZalviRoProperty[] properties)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    List<ZalviRoProperty_wcf> props = new List<ZalviRoProperty_wcf>();
                    ZalviRoProperty_wcf line;
                    IZalviRoProperty zalviroProp;
                    
                    // A null properties array throws here before anything is sent. An empty one
                    // sends an empty array.
                    foreach (int i in Enumerable.Range(0, properties.GetLength(0)))
                    {
                        zalviroProp = properties[i];
                        // Seven fields are copied to the wire object, and PropertyADAttr is not
                        // among them. It reaches the service as the new ZalviRoProperty_wcf has
                        // it, whatever the caller set.
                        line = new ZalviRoProperty_wcf();
                        line.PropertyID = zalviroProp.PropertyID;
                        line.PropertyCompany = zalviroProp.PropertyCompany;
                        line.PropertyName = zalviroProp.PropertyName;
                        line.PropertyType = zalviroProp.PropertyType;
                        line.PropertyModel = zalviroProp.PropertyModel;
                        line.PropertyDesc = zalviroProp.PropertyDesc;
                        line.PropertyValue = zalviroProp.PropertyValue;
                        props.Add(line);
                    }
                    // The whole list goes in one call, so a null entry that fails conversion means
                    // no value for this user is sent.
                    m_proxy.SetUserProperties(company, user, props.ToArray());
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets all the users properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns>array</returns>
        public IZalviRoPropertyValue[] GetAllUsersProperties(string company)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoPropertyValue> zalviroLines = new List<ZalviRoPropertyValue>();
                    // A null reply throws at GetLength below and is wrapped. An empty reply gives
                    // an empty array.
                    ZalviRoPropertyValue_wcf[] properties = m_proxy.GetAllUsersProperties(company);
                    ZalviRoPropertyValue_wcf zalviroProp;

                    foreach (int i in Enumerable.Range(0, properties.GetLength(0)))
                    {
                        zalviroProp = properties[i];
                        // Each value keeps PropertyID, Company, ItemID and PropertyValue exactly
                        // as the service sent them.
                        zalviroLines.Add(new ZalviRoPropertyValue(zalviroProp.PropertyID, zalviroProp.Company, zalviroProp.ItemID, zalviroProp.PropertyValue));
                    }

                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the group properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="bModel">The b model.</param>
        /// <returns>array</returns>
        public IZalviRoProperty[] GetGroupProperties(string company, string groupName, bool bModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoProperty> zalviroLines = new List<ZalviRoProperty>();
                    // Same conversion and same null and empty handling as GetAllProperties,
                    // limited to the given group.
                    ZalviRoProperty_wcf[] zalviroProperties = m_proxy.GetGroupProperties(company, groupName, bModel);
                    ZalviRoProperty_wcf zalviroProp;
                    ZalviRoProperty line;

                    foreach (int i in Enumerable.Range(0, zalviroProperties.GetLength(0)))
                    {
                        zalviroProp = zalviroProperties[i];
                        line = new ZalviRoProperty(zalviroProp.PropertyID, zalviroProp.PropertyCompany, zalviroProp.PropertyName, zalviroProp.PropertyType, zalviroProp.PropertyDesc, zalviroProp.PropertyValue, zalviroProp.PropertyModel);
                        // Only types 6 and 7 keep their directory attribute.
                        if (zalviroProp.PropertyType == EncryptedADUserPropertyType || zalviroProp.PropertyType == EncryptedADGroupPropertyType)
                            line.PropertyADAttr = zalviroProp.PropertyADAttr;
                        zalviroLines.Add(line);
                    }

                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the group properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupname">The groupname.</param>
        /// <param name="properties">The properties.</param>
        /// <returns> type </returns>
        public void SetGroupProperties(string company, string groupname, IZalviRoProperty[] properties)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    List<ZalviRoProperty_wcf> props = new List<ZalviRoProperty_wcf>();
                    ZalviRoProperty_wcf line;
                    IZalviRoProperty zalviroProp;

                    // A null properties array throws here before anything is sent.
                    foreach (int i in Enumerable.Range(0, properties.GetLength(0)))
                    {
                        zalviroProp = properties[i];
                        // As in SetUserProperties, PropertyADAttr is not copied to the wire
                        // object.
                        line = new ZalviRoProperty_wcf();
                        line.PropertyID = zalviroProp.PropertyID;
                        line.PropertyCompany = zalviroProp.PropertyCompany;
                        line.PropertyName = zalviroProp.PropertyName;
                        line.PropertyType = zalviroProp.PropertyType;
                        line.PropertyModel = zalviroProp.PropertyModel;
                        line.PropertyDesc = zalviroProp.PropertyDesc;
                        line.PropertyValue = zalviroProp.PropertyValue;
                        props.Add(line);
                    }
                    // Sent in one call, so a failed conversion means no value for this group is
                    // sent.
                    m_proxy.SetGroupProperties(company, groupname, props.ToArray());
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Properties the by ID has a group value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns>bool</returns>
        public bool PropertyByIDHasGroupValue(string company, string groupName, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The service's answer is returned as it is. Failures throw rather than
                    // returning false.
                    return m_proxy.PropertyByIDHasGroupValue(company, groupName, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the group property by ID value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns> the property value</returns>
        public IZalviRoPropertyValue GetGroupPropertyByIDValue(string company, string groupName, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // A null reply fails at the field access and is wrapped by the catch.
                    ZalviRoPropertyValue_wcf zalviroPropVal = m_proxy.GetGroupPropertyByIDValue(company, groupName, propID);
                    return new ZalviRoPropertyValue(zalviroPropVal.PropertyID, zalviroPropVal.Company, zalviroPropVal.ItemID, zalviroPropVal.PropertyValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Removes the group property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns>bool</returns>
        public bool RemoveGroupProperty(string company, string groupName, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result comes from the service. Failures throw rather than returning
                    // false.
                    return m_proxy.RemoveGroupProperty(company, groupName, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Removes the group property by ID.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns>bool</returns>
        public bool RemoveGroupPropertyByID(string company, string groupName, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result comes from the service. Failures throw rather than returning
                    // false.
                    return m_proxy.RemoveGroupPropertyByID(company, groupName, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the group property value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propValue">The prop value.</param>
        /// <returns> type</returns>
        public void SetGroupPropertyValue(string company, string groupName, string propName, string propModel, string propValue)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    m_proxy.SetGroupPropertyValue(company, groupName, propName, propModel, propValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sets the group property by ID value.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="propID">The prop ID.</param>
        /// <param name="propValue">The prop value.</param>
        /// <returns> type</returns>
        public void SetGroupPropertyByIDValue(string company, string groupName, int propID, string propValue)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();
                    
                    // The call returns nothing, so the only sign of failure is an exception.
                    m_proxy.SetGroupPropertyByIDValue(company, groupName, propID, propValue);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets all the groups properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <returns>array</returns>
        public IZalviRoPropertyValue[] GetAllGroupsProperties(string company)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoPropertyValue> zalviroLines = new List<ZalviRoPropertyValue>();
                    // Same handling as GetAllUsersProperties: a null reply throws, and an empty
                    // reply gives an empty array.
                    ZalviRoPropertyValue_wcf[] properties = m_proxy.GetAllGroupsProperties(company);
                    ZalviRoPropertyValue_wcf zalviroProp;

                    foreach (int i in Enumerable.Range(0, properties.GetLength(0)))
                    {
                        zalviroProp = properties[i];
                        zalviroLines.Add(new ZalviRoPropertyValue(zalviroProp.PropertyID, zalviroProp.Company, zalviroProp.ItemID, zalviroProp.PropertyValue));
                    }

                    return zalviroLines.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Removes the property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns>type</returns>
        public bool RemoveProperty(string company, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result comes from the service. Failures throw rather than returning
                    // false.
                    return m_proxy.RemoveProperty(company, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Removes the property by ID.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns>bool</returns>
        public bool RemovePropertyByID(string company, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The result comes from the service. Failures throw rather than returning
                    // false.
                    return m_proxy.RemovePropertyByID(company, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Sets the property model.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns>type</returns>
        public void SetPropertyModel(string company, string propName, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SetPropertyModel(company, propName, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Updates the property infos.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="zalviroProp">The ZALVIRO prop.</param>
        /// <param name="usersValues">The users values.</param>
        /// <param name="groupsValues">The groups values.</param>
        /// <returns>type</returns>
        public void UpdatePropertyInfos(string company, string propName, string propModel, IZalviRoProperty zalviroProp, IZalviRoPropertyValue[] usersValues, IZalviRoPropertyValue[] groupsValues)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // PropertyValue of zalviroProp is not copied to the wire object, while
                    // PropertyADAttr is, whatever the property type.
                    ZalviRoProperty_wcf zalviroProperty = new ZalviRoProperty_wcf();
                    zalviroProperty.PropertyID = zalviroProp.PropertyID;
                    zalviroProperty.PropertyName = zalviroProp.PropertyName;
                    zalviroProperty.PropertyModel = zalviroProp.PropertyModel;
                    zalviroProperty.PropertyCompany = zalviroProp.PropertyCompany;
                    zalviroProperty.PropertyDesc = zalviroProp.PropertyDesc;
                    zalviroProperty.PropertyType = zalviroProp.PropertyType;
                    zalviroProperty.PropertyADAttr = zalviroProp.PropertyADAttr;

                    List<ZalviRoPropertyValue_wcf> zalviroUsersValues = new List<ZalviRoPropertyValue_wcf>();
                    ZalviRoPropertyValue_wcf value;
                    IZalviRoPropertyValue zalviroValue;
                    // usersValues must not be null here, because GetLength on null throws and the
                    // update is abandoned before the service is called. AddNewPropertyWithValues,
                    // by contrast, treats null as no values.
                    var maxUsersValues = usersValues.GetLength(0);
                    foreach (int i in Enumerable.Range(0, maxUsersValues))
                    {
                        zalviroValue = usersValues[i];
                        value = new ZalviRoPropertyValue_wcf();
                        // Only ItemID and PropertyValue are sent. PropertyID and Company on each
                        // value stay as the new ZalviRoPropertyValue_wcf has them.
                        value.ItemID = zalviroValue.ItemID;
                        value.PropertyValue = zalviroValue.PropertyValue;
                        zalviroUsersValues.Add(value);
                    }

                    List<ZalviRoPropertyValue_wcf> zalviroGroupsValues = new List<ZalviRoPropertyValue_wcf>();
                    var maxGroupsValues = groupsValues.GetLength(0);
                    foreach (int i in Enumerable.Range(0, maxGroupsValues))
                    {
                        zalviroValue = groupsValues[i];
                        value = new ZalviRoPropertyValue_wcf();
                        // Only ItemID and PropertyValue are sent, as for users.
                        value.ItemID = zalviroValue.ItemID;
                        value.PropertyValue = zalviroValue.PropertyValue;
                        zalviroGroupsValues.Add(value);
                    }

                    // Nothing is sent until both lists are built. A null entry in either array
                    // throws during conversion, so no part of the update reaches the service.
                    m_proxy.UpdatePropertyInfos(company, propName, propModel, zalviroProperty, zalviroUsersValues.ToArray(), zalviroGroupsValues.ToArray());
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Adds a new property with values.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propDesc">The prop desc.</param>
        /// <param name="propType">Type of the prop.</param>
        /// <param name="propADAttr">AD attribut if the property is an encrypted AD one.</param>
        /// <param name="usersValues">The users values.</param>
        /// <param name="groupsValues">The groups values.</param>
        /// <returns> int the id of the new property </returns>
        public int AddNewPropertyWithValues(string company, string propName, string propModel, string propDesc, int propType, string propADAttr, IZalviRoPropertyValue[] usersValues, IZalviRoPropertyValue[] groupsValues)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoPropertyValue_wcf> zalviroUsersValues = new List<ZalviRoPropertyValue_wcf>();
                    ZalviRoPropertyValue_wcf value;
                    IZalviRoPropertyValue zalviroValue;
                    // Null means no user values. The service always receives an array, empty in
                    // that case, never null.
                    if (usersValues != null)
                    {
                        var maxUsersValues = usersValues.GetLength(0);
                        foreach (int i in Enumerable.Range(0, maxUsersValues))
                        {
                            zalviroValue = usersValues[i];
                            value = new ZalviRoPropertyValue_wcf();
                            // Only ItemID and PropertyValue are carried over. A null element in
                            // the array throws here, and nothing is sent.
                            value.ItemID = zalviroValue.ItemID;
                            value.PropertyValue = zalviroValue.PropertyValue;
                            zalviroUsersValues.Add(value);
                        }
                    }

                    List<ZalviRoPropertyValue_wcf> zalviroGroupsValues = new List<ZalviRoPropertyValue_wcf>();
                    // Same rule as for users: a null groupsValues becomes an empty array.
                    if (groupsValues != null)
                    {
                        var maxGroupsValues = groupsValues.GetLength(0);
                        foreach (int i in Enumerable.Range(0, maxGroupsValues))
                        {
                            zalviroValue = groupsValues[i];
                            value = new ZalviRoPropertyValue_wcf();
                            value.ItemID = zalviroValue.ItemID;
                            value.PropertyValue = zalviroValue.PropertyValue;
                            zalviroGroupsValues.Add(value);
                        }
                    }

                    // The returned id is the one the service assigned. Nothing on this side checks
                    // it.
                    return m_proxy.AddNewProperty(company, propName, propModel, propDesc, propType, propADAttr, zalviroUsersValues.ToArray(), zalviroGroupsValues.ToArray());
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Adds a new property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propDesc">The prop desc.</param>
        /// <param name="propType">Type of the prop.</param>
        /// <returns>int the id of the new property</returns>
        public int AddNewProperty(string company, string propName, string propModel, string propDesc, int propType)
        {
            // This overload passes no directory attribute and no values, so the service gets a
            // null attribute and two empty arrays.
            return AddNewPropertyWithValues(company, propName, propModel, propDesc, propType, null, null, null);
        }
        /// <summary>
        /// Adds a new AD property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propDesc">The prop desc.</param>
        /// <param name="propType">Type of the prop.</param>
        /// <param name="propADAttr">The prop AD attribut.</param>
        /// <returns>int the id of the new property</returns>
        public int AddNewADProperty(string company, string propName, string propModel, string propDesc, int propType, string propADAttr)
        {
            // Values are left empty; only the directory attribute differs from AddNewProperty.
            return AddNewPropertyWithValues(company, propName, propModel, propDesc, propType, propADAttr, null, null);
        }
        /// <summary>
        /// Gets the property infos by ID.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns>the property</returns>
        public IZalviRoProperty GetPropertyInfosByID(string company, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // A null reply fails on the first field access below and is wrapped by the
                    // catch.
                    ZalviRoProperty_wcf zalviroProp = m_proxy.GetPropertyInfosByID(company, propID);
                    // Fields are set one by one instead of through the seven-argument constructor.
                    // As a result PropertyValue is left unset here, and PropertyADAttr is copied
                    // whatever the type, unlike GetPropertyInfos.
                    ZalviRoProperty prop = new ZalviRoProperty();

                    prop.PropertyID = zalviroProp.PropertyID;
                    prop.PropertyName = zalviroProp.PropertyName;
                    prop.PropertyCompany = zalviroProp.PropertyCompany;
                    prop.PropertyDesc = zalviroProp.PropertyDesc;
                    prop.PropertyType = zalviroProp.PropertyType;
                    prop.PropertyModel = zalviroProp.PropertyModel;
                    prop.PropertyADAttr = zalviroProp.PropertyADAttr;

                    return prop;
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Updates the property infos by ID.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The prop ID.</param>
        /// <param name="propName">Name of the prop.</param>
        /// <param name="propModel">The prop model.</param>
        /// <param name="propDesc">The prop desc.</param>
        /// <param name="propType">Type of the prop.</param>
        /// <param name="propADAttr">The prop AD attribut.</param>
        /// <returns>type</returns>
        public void UpdatePropertyInfosByID(string company, int propID, string propName, string propModel, string propDesc, int propType, string propADAttr)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.UpdatePropertyInfosByID(company, propID, propName, propModel, propDesc, propType, propADAttr);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Properties the by ID exists.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The prop ID.</param>
        /// <returns>bool</returns>
        public bool PropertyByIDExists(string company, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The service's answer is returned as it is. Failures throw rather than
                    // returning false.
                    return m_proxy.PropertyByIDExists(company, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Deletes the model properties.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propModel">The prop model.</param>
        /// <returns>type</returns>
        public void DeleteModelProperties(string company, string propModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.DeleteModelProperties(company, propModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Updates the properties model.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="oldModel">The old model.</param>
        /// <param name="newModel">The new model.</param>
        /// <returns>type</returns>
        public void UpdatePropertiesModel(string company, string oldModel, string newModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.UpdatePropertiesModel(company, oldModel, newModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Restores the property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propertyID">The property ID.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="propertyDesc">The property desc.</param>
        /// <param name="propertyModel">The property model.</param>
        /// <returns>type</returns>
        public void RestoreProperty(string company, int propertyID, string propertyName, int propertyType, string propertyDesc, string propertyModel)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.RestoreProperty(company, propertyID, propertyName, propertyType, propertyDesc, propertyModel);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the AD user attr list.
        /// </summary>
        /// <returns>array of string</returns>
        public string[] GetADUserAttrList()
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returned as the service sent it. A null reply reaches the caller as null.
                    return m_proxy.GetADUserAttrList();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the AD group attr list.
        /// </summary>
        /// <returns>array of string</returns>
        public string[] GetADGroupAttrList()
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Returned as the service sent it. A null reply reaches the caller as null.
                    return m_proxy.GetADGroupAttrList();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Determines whether the specified property unique ID is an AD user property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property unique ID.</param>
        /// <returns>bool</returns>
        public bool IsADUserProperty(string company, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The service's answer is returned as it is. Failures throw rather than
                    // returning false.
                    return m_proxy.IsADUserProperty(company, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }

        }
        /// <summary>
        /// Determines whether the specified property unique ID is an AD group property.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property unique ID.</param>
        /// <returns>bool</returns>
        public bool IsADGroupProperty(string company, int propID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.IsADGroupProperty(company, propID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the value of a user property encrypted in AD.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property unique ID.</param>
        /// <param name="user">The AD user attributes.</param>
        /// <returns>type</returns>
        public string GetADUserPropertyValue(string company, int propID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The string is passed on exactly as the service returned it, including null.
                    return m_proxy.GetADUserPropertyValue(company, propID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Gets the value of a group property encrypted in AD.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="propID">The property unique ID.</param>
        /// <param name="group">The AD group attributes.</param>
        /// <returns>type</returns>
        public string GetADGroupPropertyValue(string company, int propID, string group)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The string is passed on exactly as the service returned it, including null.
                    return m_proxy.GetADGroupPropertyValue(company, propID, group);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// The factory is closed only when a proxy exists. Closing a ChannelFactory also closes the
        /// channels created from it, so the proxy needs no separate close.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
            {
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // Close can fail with CommunicationException or TimeoutException, and
                            // in those cases Abort tears the factory down at once. Any other
                            // exception type leaves Dispose at this point, skipping the nulling
                            // below and the base Dispose.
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
                        // Nulling both fields lets the connect methods and later Dispose calls see
                        // that there is nothing left to close. A second Dispose skips the close
                        // and only runs the base Dispose again.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }
                // Runs whether or not there was a proxy. It is also reached from each connect
                // method, because every one of them calls Dispose before building a new channel.
                m_bConnected = false;
                base.Dispose();
            }
        }

    }
}
