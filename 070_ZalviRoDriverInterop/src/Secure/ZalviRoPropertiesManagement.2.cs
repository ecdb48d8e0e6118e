/*
 * Exposes a property store to COM clients by forwarding each call over a local named-pipe WCF
 * channel and converting between the service's _wcf data types and the COM-visible ZalviRoProperty
 * and ZalviRoPropertyValue types. InitConnection opens a channel with an authentication behavior
 * built from a user and connection id; both CheckConnection overloads open one without it. All
 * three first release any existing channel through Dispose. Each operation checks m_bConnected
 * and, when it is false, reconnects through the protected CheckConnection before calling the
 * proxy, then rethrows any exception to its caller. Dispose closes the channel factory and clears
 * both references.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.Service;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The fixed Guid is the CLSID that COM clients register and create this class by, so changing
    /// it breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("26BCBEF1-C6DF-4276-9A84-F794472997F4")]
    public class ZalviroPropertiesManagement : IPropertiesManagement, IDisposable
    {
        #region Fields
        /// <summary>
        /// The factory and the proxy are created together by the connect methods and cleared
        /// together by Dispose. A non-null m_pipeProxy is what the connect methods and Dispose test
        /// to decide whether a channel exists.
        /// </summary>
        ChannelFactory<IProperties> m_pipeFactory;
        IProperties m_pipeProxy;
        /// <summary>
        /// Set to true only after a channel was built without error. Each operation reads it to
        /// decide whether to reconnect first, and GetAllProperties clears it when the channel has
        /// faulted.
        /// </summary>
        protected bool m_bConnected;
        #endregion Fields

        #region IPropertiesManagement Membres

        /// <summary>
        /// Builds a fresh channel with no authentication behavior, following the same steps as the
        /// protected overload.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // Cleared first so that, if building the channel throws, the object stays marked as
            // not connected.
            m_bConnected = false;
            if (m_pipeProxy != null)
            {
                // An existing proxy is released before the factory and proxy fields are
                // overwritten, so the old factory is closed rather than left open.
                Dispose();
            }
            try
            {
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                // Raised to int.MaxValue so that large property arrays are not rejected by the
                // binding's default limit of 65536 bytes per received message.
                pipeBinding.MaxReceivedMessageSize = int.MaxValue;
                // Each send waits at most 20 seconds (0 h, 0 min, 20 s) before failing with a
                // TimeoutException.
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Properties");
                m_pipeFactory = new ChannelFactory<IProperties>(pipeBinding, pipeAddress);

                // CreateChannel returns a proxy without sending a message. An unreachable service
                // therefore shows up on the first operation call, not here.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception e)
            {
                // Releases whatever was built before the failure, then wraps the error with the
                // original kept as the inner exception.
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Every operation uses this overload for lazy reconnection. It never attaches the
        /// authentication behavior, so a channel rebuilt here carries none, even if InitConnection
        /// was used earlier.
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
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                // Same binding settings as the public overload: no practical size limit on
                // received messages and a 20-second send timeout.
                pipeBinding.MaxReceivedMessageSize = int.MaxValue;
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Properties");
                m_pipeFactory = new ChannelFactory<IProperties>(pipeBinding, pipeAddress);

                // The channel only becomes usable for later calls once m_bConnected is set below.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception e)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Same steps as CheckConnection, plus an endpoint behavior built from dvUser and cnxId
        /// that is attached before the channel is created.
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
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                pipeBinding.MaxReceivedMessageSize = int.MaxValue;
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Properties");
                m_pipeFactory = new ChannelFactory<IProperties>(pipeBinding, pipeAddress);

                // we add the authentication Behavior handles the authentication client side
                ZalviRoAuthentBehavior behaviour = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // The behavior must be in the endpoint's collection before CreateChannel opens the
                // factory. Once the factory is open, its description can no longer be changed.
                m_pipeFactory.Endpoint.Behaviors.Add(behaviour);

                // A proxy created after the behavior was added goes through it for every call on
                // this channel.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception e)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Copies each WCF property into a COM-visible ZalviRoProperty.
        /// </summary>
        public IZalviRoProperty[] GetAllProperties(string company, bool bModel)
        {
            // Every operation follows this pattern: connect on demand, call the proxy, convert the
            // result, and rethrow any exception to the COM caller, where it surfaces as a failure
            // HRESULT.
            try
            {
                if (!m_bConnected)
                {
                    // Reached on the first call, or after a faulted channel cleared m_bConnected.
                    // The channel rebuilt here has no authentication behavior.
                    CheckConnection();
                }
                List<ZalviRoProperty> allPropreties = new List<ZalviRoProperty>();
                foreach (ZalviRoProperty_wcf property_wcf in m_pipeProxy.GetAllProperties(company, bModel))
                {
                    // The constructor takes seven fields. PropertyADAttr is not one of them and is
                    // set separately below.
                    ZalviRoProperty propertyInfos = new ZalviRoProperty(property_wcf.PropertyID, property_wcf.PropertyCompany, property_wcf.PropertyName, property_wcf.PropertyType, property_wcf.PropertyDesc, property_wcf.PropertyValue, property_wcf.PropertyModel);
                    // PropertyADAttr is copied only for types 6 and 7; for any other type the COM
                    // object keeps whatever the constructor leaves there. For example, a type 3
                    // property that has an attribute name on the service side arrives here without
                    // it.
                    if (property_wcf.PropertyType == 6 || property_wcf.PropertyType == 7)
                    {
                        propertyInfos.PropertyADAttr = property_wcf.PropertyADAttr;
                    }
                    allPropreties.Add(propertyInfos);
                }
                // An empty service array yields an empty array here. Each element is a new
                // COM-visible object, not the service object.
                return allPropreties.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                // A faulted channel cannot be used again, so the next call reconnects.
                ICommunicationObject channel = m_pipeProxy as ICommunicationObject;
                if (channel != null && channel.State == CommunicationState.Faulted)
                {
                    m_bConnected = false;
                }
                // The exception is rethrown whether or not the channel faulted; the fault check
                // only changes what the next call does.
                throw e;
            }
        }

        /// <summary>
        /// Same conversion as GetAllProperties but with a model name instead of a flag. A failure
        /// here does not clear m_bConnected, so the next call reuses the same proxy.
        /// </summary>
        public IZalviRoProperty[] GetPropertiesInfos(string company, string model)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoProperty> allPropreties = new List<ZalviRoProperty>();
                foreach (ZalviRoProperty_wcf property_wcf in m_pipeProxy.GetPropertiesInfos(company, model))
                {
                    ZalviRoProperty propertyInfos = new ZalviRoProperty(property_wcf.PropertyID, property_wcf.PropertyCompany, property_wcf.PropertyName, property_wcf.PropertyType, property_wcf.PropertyDesc, property_wcf.PropertyValue, property_wcf.PropertyModel);
                    // Same type 6 or 7 rule as the other read methods.
                    if (property_wcf.PropertyType == 6 || property_wcf.PropertyType == 7)
                    {
                        propertyInfos.PropertyADAttr = property_wcf.PropertyADAttr;
                    }
                    allPropreties.Add(propertyInfos);
                }
                return allPropreties.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public string[] GetPropertiesNames(string company, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The service's array is returned without conversion.
                return m_pipeProxy.GetPropertiesNames(company, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public string MigrateModelPropToSecureProp(string company, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The service's string result is returned unchanged.
                return m_pipeProxy.MigrateModelPropToSecureProp(company, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }
        
        /// <summary>
        /// Converts a single result with the same rule as the list methods. If the service returns
        /// null, reading property_wcf.PropertyID throws a NullReferenceException, which is
        /// rethrown.
        /// </summary>
        public IZalviRoProperty GetPropertyInfos (string company, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                ZalviRoProperty_wcf property_wcf = m_pipeProxy.GetPropertyInfos(company, propName, propModel);
                ZalviRoProperty propertyInfos = new ZalviRoProperty(property_wcf.PropertyID, property_wcf.PropertyCompany, property_wcf.PropertyName, property_wcf.PropertyType, property_wcf.PropertyDesc, property_wcf.PropertyValue, property_wcf.PropertyModel);
                if (property_wcf.PropertyType == 6 || property_wcf.PropertyType == 7)
                {
                    propertyInfos.PropertyADAttr = property_wcf.PropertyADAttr;
                }
                return propertyInfos;
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool PropertyExists(string company, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The result comes straight from the service, so existence is judged there by
                // company, name and model together.
                return m_pipeProxy.PropertyExists(company, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Per-user variant of the list conversion. The user name and the bModel flag are passed
        /// through untouched.
        /// </summary>
        public IZalviRoProperty[] GetUserProperties(string company, string user, bool bModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoProperty> propreties = new List<ZalviRoProperty>();
                foreach (ZalviRoProperty_wcf property_wcf  in m_pipeProxy.GetUserProperties(company, user, bModel))
                {
                    ZalviRoProperty propertyInfos = new ZalviRoProperty(property_wcf.PropertyID, property_wcf.PropertyCompany, property_wcf.PropertyName, property_wcf.PropertyType, property_wcf.PropertyDesc, property_wcf.PropertyValue, property_wcf.PropertyModel);
                    if (property_wcf.PropertyType == 6 || property_wcf.PropertyType == 7)
                    {
                        propertyInfos.PropertyADAttr = property_wcf.PropertyADAttr;
                    }
                    propreties.Add(propertyInfos);
                }
                return propreties.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }
        
        public bool PropertyByIDHasUserValue(string company, string user, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Looks the property up by numeric id rather than by name and model.
                return m_pipeProxy.PropertyByIDHasUserValue(company, user, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public IZalviRoPropertyValue GetUserPropertyByIDValue(string company, string user, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                ZalviRoPropertyValue_wcf propertyValue_wcf = m_pipeProxy.GetUserPropertyByIDValue(company, user, propID);
                // All four value fields are copied into a COM-visible ZalviRoPropertyValue. A null
                // service result throws when its fields are read.
                return new ZalviRoPropertyValue(propertyValue_wcf.PropertyID, propertyValue_wcf.Company, propertyValue_wcf.ItemID, propertyValue_wcf.PropertyValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemoveUserProperty(string company, string user, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Removes by name and model. RemoveUserPropertyByID does the same by numeric id.
                return m_pipeProxy.RemoveUserProperty(company, user, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemoveUserPropertyByID(string company, string user, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                return m_pipeProxy.RemoveUserPropertyByID(company, user, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void SetUserPropertyValue(string company, string user, string propName, string propModel, string propValue)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // No result is returned, so only an exception tells the caller the write failed.
                m_pipeProxy.SetUserPropertyValue(company, user, propName, propModel, propValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void SetUserPropertyByIDValue(string company, string user, int propID, string propValue)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                m_pipeProxy.SetUserPropertyByIDValue(company, user, propID, propValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Builds the service-side array field by field. Only the seven listed fields are sent, so
        /// PropertyADAttr set on the COM objects does not reach the service.
        /// </summary>
        public void SetUserProperties(string company, string user, IZalviRoProperty[] properties)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoProperty_wcf> props = new List<ZalviRoProperty_wcf>();
                // A null properties array throws here and is rethrown before anything is sent. An
                // empty array sends a zero-length array.
                foreach (IZalviRoProperty prop in properties)
                {
                    ZalviRoProperty_wcf property = new ZalviRoProperty_wcf();
                    property.PropertyID = prop.PropertyID;
                    property.PropertyCompany = prop.PropertyCompany;
                    property.PropertyName = prop.PropertyName;
                    property.PropertyType = prop.PropertyType;
                    property.PropertyModel = prop.PropertyModel;
                    property.PropertyDesc = prop.PropertyDesc;
                    property.PropertyValue = prop.PropertyValue;
                    props.Add(property);
                }
                // All properties go to the service in one call, not one call per property.
                m_pipeProxy.SetUserProperties(company, user, props.ToArray());
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Returns every stored user value for the company as flat value objects, each keeping its
        /// PropertyID and ItemID.
        /// </summary>
        public IZalviRoPropertyValue [] GetAllUsersProperties(string company)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoPropertyValue> propertyValuesList = new List<ZalviRoPropertyValue>();
                foreach (ZalviRoPropertyValue_wcf propertyValue_wcf in m_pipeProxy.GetAllUsersProperties(company))
                {
                    // Same four-field copy as GetUserPropertyByIDValue, applied to each element.
                    propertyValuesList.Add(new ZalviRoPropertyValue(propertyValue_wcf.PropertyID, propertyValue_wcf.Company, propertyValue_wcf.ItemID, propertyValue_wcf.PropertyValue));
                }
                return propertyValuesList.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Group counterpart of GetUserProperties; the same type 6 or 7 rule applies to
        /// PropertyADAttr.
        /// </summary>
        public IZalviRoProperty[] GetGroupProperties(string company, string groupName, bool bModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoProperty> propreties = new List<ZalviRoProperty>();
                // The service array is held in a local before conversion. A null result would
                // throw in the foreach below.
                ZalviRoProperty_wcf[] props = m_pipeProxy.GetGroupProperties(company, groupName, bModel);
                foreach (ZalviRoProperty_wcf property_wcf in props)
                {
                    ZalviRoProperty propertyInfos = new ZalviRoProperty(property_wcf.PropertyID, property_wcf.PropertyCompany, property_wcf.PropertyName, property_wcf.PropertyType, property_wcf.PropertyDesc, property_wcf.PropertyValue, property_wcf.PropertyModel);
                    if (property_wcf.PropertyType == 6 || property_wcf.PropertyType == 7)
                    {
                        propertyInfos.PropertyADAttr = property_wcf.PropertyADAttr;
                    }
                    propreties.Add(propertyInfos);
                }
                return propreties.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Same field-by-field copy as SetUserProperties, with PropertyADAttr likewise left out.
        /// </summary>
        public void SetGroupProperties(string company, string groupname, IZalviRoProperty[] properties)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoProperty_wcf> props_wcf = new List<ZalviRoProperty_wcf>();
                foreach (IZalviRoProperty prop in properties)
                {
                    ZalviRoProperty_wcf property_wcf = new ZalviRoProperty_wcf();
                    property_wcf.PropertyID = prop.PropertyID;
                    property_wcf.PropertyCompany = prop.PropertyCompany;
                    property_wcf.PropertyName = prop.PropertyName;
                    property_wcf.PropertyType = prop.PropertyType;
                    property_wcf.PropertyModel = prop.PropertyModel;
                    property_wcf.PropertyDesc = prop.PropertyDesc;
                    property_wcf.PropertyValue = prop.PropertyValue;
                    props_wcf.Add(property_wcf);
                }
                m_pipeProxy.SetGroupProperties(company, groupname, props_wcf.ToArray());
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool PropertyByIDHasGroupValue(string company, string groupName, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Asks the service whether this group has its own value for the property id.
                return m_pipeProxy.PropertyByIDHasGroupValue(company, groupName, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public IZalviRoPropertyValue GetGroupPropertyByIDValue(string company, string groupName, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Same four-field conversion as the user version.
                ZalviRoPropertyValue_wcf propertyValue_wcf = m_pipeProxy.GetGroupPropertyByIDValue(company, groupName, propID);
                return new ZalviRoPropertyValue(propertyValue_wcf.PropertyID, propertyValue_wcf.Company, propertyValue_wcf.ItemID, propertyValue_wcf.PropertyValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemoveGroupProperty(string company, string groupName, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Removes by name and model; RemoveGroupPropertyByID does the same by numeric id.
                return m_pipeProxy.RemoveGroupProperty(company, groupName, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemoveGroupPropertyByID(string company, string groupName, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                return m_pipeProxy.RemoveGroupPropertyByID(company, groupName, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void SetGroupPropertyValue(string company, string groupName, string propName, string propModel, string propValue)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Writes one value identified by name and model; SetGroupPropertyByIDValue
                // identifies it by id instead.
                m_pipeProxy.SetGroupPropertyValue(company, groupName, propName, propModel, propValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void SetGroupPropertyByIDValue(string company, string groupName, int propID, string propValue)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                m_pipeProxy.SetGroupPropertyByIDValue(company, groupName, propID, propValue);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }


        public IZalviRoPropertyValue [] GetAllGroupsProperties(string company)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoPropertyValue> propertyValuesList = new List<ZalviRoPropertyValue>();
                foreach (ZalviRoPropertyValue_wcf propertyValue_wcf in m_pipeProxy.GetAllGroupsProperties(company))
                {
                    // Each group value is copied with its PropertyID, Company, ItemID and
                    // PropertyValue.
                    propertyValuesList.Add(new ZalviRoPropertyValue(propertyValue_wcf.PropertyID, propertyValue_wcf.Company, propertyValue_wcf.ItemID, propertyValue_wcf.PropertyValue));
                }
                return propertyValuesList.ToArray();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemoveProperty(string company, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Removes the property definition by name and model; RemovePropertyByID removes it
                // by id.
                return m_pipeProxy.RemoveProperty(company, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool RemovePropertyByID(string company, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                return m_pipeProxy.RemovePropertyByID(company, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void SetPropertyModel (string company, string propName, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Assigns propModel to the named property on the service side; nothing is
                // converted here.
                m_pipeProxy.SetPropertyModel(company, propName, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Sends the property description and its full user and group value lists in one call. Both
        /// arrays must be non-null: a null array throws in its foreach, before anything reaches the
        /// service.
        /// </summary>
        public void UpdatePropertyInfos(string company, string propName, string propModel, IZalviRoProperty zalviroProp, IZalviRoPropertyValue [] usersValues, IZalviRoPropertyValue [] groupsValues)
        {
            try
            {
                if (!m_bConnected) { CheckConnection(); }

                ZalviRoProperty_wcf oldProp;
                oldProp = new ZalviRoProperty_wcf();
                // PropertyValue is not copied into oldProp. PropertyADAttr is copied for every
                // type, unlike the read methods, which copy it only for types 6 and 7.
                oldProp.PropertyID = zalviroProp.PropertyID;
                oldProp.PropertyName = zalviroProp.PropertyName;
                oldProp.PropertyModel = zalviroProp.PropertyModel;
                oldProp.PropertyCompany = zalviroProp.PropertyCompany;
                oldProp.PropertyDesc = zalviroProp.PropertyDesc;
                oldProp.PropertyType = zalviroProp.PropertyType;
                oldProp.PropertyADAttr = zalviroProp.PropertyADAttr;
                
                List<ZalviRoPropertyValue_wcf> lUsersValues = new List<ZalviRoPropertyValue_wcf>();
                ZalviRoPropertyValue_wcf propValue;
                foreach (IZalviRoPropertyValue value in usersValues)
                {
                    propValue = new ZalviRoPropertyValue_wcf();
                    // Only ItemID and PropertyValue are sent for each value; PropertyID and
                    // Company stay unset, since the property is identified by the call's own
                    // arguments.
                    propValue.ItemID = value.ItemID;
                    propValue.PropertyValue = value.PropertyValue;
                    lUsersValues.Add(propValue);
                }

                List<ZalviRoPropertyValue_wcf> lGroupsValues = new List<ZalviRoPropertyValue_wcf>();
                foreach (IZalviRoPropertyValue value in groupsValues)
                {
                    propValue = new ZalviRoPropertyValue_wcf();
                    // Group values get the same two-field copy as user values.
                    propValue.ItemID = value.ItemID;
                    propValue.PropertyValue = value.PropertyValue;
                    lGroupsValues.Add(propValue);
                }
                m_pipeProxy.UpdatePropertyInfos(company, propName, propModel, oldProp, lUsersValues.ToArray(), lGroupsValues.ToArray());
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Creates a property together with its initial values and returns the service's int
        /// result.
        /// </summary>
        public int AddNewPropertyWithValues(string company, string propName, string propModel, string propDesc, int propType, string propADAttr, IZalviRoPropertyValue[] usersValues, IZalviRoPropertyValue[] groupsValues)
        {
            try
            {
                if (!m_bConnected) { CheckConnection(); }

                List<ZalviRoPropertyValue_wcf> lUsersValues = new List<ZalviRoPropertyValue_wcf>();
                ZalviRoPropertyValue_wcf propValue;

                // Unlike UpdatePropertyInfos, null arrays are accepted here and sent as empty
                // arrays. For example, AddNewProperty passes null for both, so the service
                // receives two zero-length arrays.
                if (usersValues != null)
                {
                    foreach (IZalviRoPropertyValue value in usersValues)
                    {
                        propValue = new ZalviRoPropertyValue_wcf();
                        propValue.ItemID = value.ItemID;
                        propValue.PropertyValue = value.PropertyValue;
                        lUsersValues.Add(propValue);
                    }
                }

                List<ZalviRoPropertyValue_wcf> lGroupsValues = new List<ZalviRoPropertyValue_wcf>();
                // Same null handling for the group values as for the user values above.
                if (groupsValues != null)
                {
                    foreach (IZalviRoPropertyValue value in groupsValues)
                    {
                        propValue = new ZalviRoPropertyValue_wcf();
                        propValue.ItemID = value.ItemID;
                        propValue.PropertyValue = value.PropertyValue;
                        lGroupsValues.Add(propValue);
                    }
                }
                // Calls the service's AddNewProperty, which also takes the values; the public
                // AddNewProperty below wraps this method, not that service call.
                return m_pipeProxy.AddNewProperty(company, propName, propModel, propDesc, propType, propADAttr, lUsersValues.ToArray(), lGroupsValues.ToArray());
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// A plain property: the attribute name and both value arrays are passed as null.
        /// </summary>
        public int AddNewProperty(string company, string propName, string propModel, string propDesc, int propType)
        {
            return AddNewPropertyWithValues(company, propName, propModel, propDesc, propType, null, null, null);
        }

        //Add a new ad property
        //propADAttr = the name of the ad attribute
        public int AddNewADProperty(string company, string propName, string propModel, string propDesc, int propType, string propADAttr)
        {
            // Same as AddNewProperty, but propADAttr is forwarded; the value arrays stay null and
            // become empty arrays.
            return AddNewPropertyWithValues(company, propName, propModel, propDesc, propType, propADAttr, null, null);
        }

        public IZalviRoProperty GetPropertyInfosByID(string company, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                ZalviRoProperty_wcf propertyInfos = m_pipeProxy.GetPropertyInfosByID(company, propID);
                // Built with an object initializer instead of the constructor. PropertyADAttr is
                // therefore copied for every type, and PropertyValue is not copied at all.
                return new ZalviRoProperty
                    {
                        PropertyID = propertyInfos.PropertyID,
                        PropertyName = propertyInfos.PropertyName,
                        PropertyCompany = propertyInfos.PropertyCompany,
                        PropertyDesc = propertyInfos.PropertyDesc,
                        PropertyType = propertyInfos.PropertyType,
                        PropertyModel = propertyInfos.PropertyModel,
                        PropertyADAttr = propertyInfos.PropertyADAttr
                    };
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void UpdatePropertyInfosByID(string company, int propID, string propName, string propModel, string propDesc, int propType, string propADAttr)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // All descriptive fields are sent at once, so the caller must pass current values
                // for those it does not mean to change.
                m_pipeProxy.UpdatePropertyInfosByID(company, propID, propName, propModel, propDesc, propType, propADAttr);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }
        
        public bool PropertyByIDExists(string company, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Checks existence by numeric id only, with no model argument.
                return m_pipeProxy.PropertyByIDExists(company, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }
        
        public void DeleteModelProperties(string company, string propModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Removes, on the service side, the properties that belong to propModel.
                m_pipeProxy.DeleteModelProperties(company, propModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void UpdatePropertiesModel(string company, string oldModel, string newModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Moves properties from oldModel to newModel in a single service call.
                m_pipeProxy.UpdatePropertiesModel(company, oldModel, newModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public void RestoreProperty(string company, int propertyID, string propertyName, int propertyType, string propertyDesc, string propertyModel)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Sends id, name, type, description and model as given; nothing is converted on
                // this side.
                m_pipeProxy.RestoreProperty(company, propertyID, propertyName, propertyType, propertyDesc, propertyModel);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }
             
        public string[] GetADUserAttrList()
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The attribute name list comes from the service unchanged, and no company
                // argument is sent.
                return m_pipeProxy.GetADUserAttrList();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public string[] GetADGroupAttrList()
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Group counterpart of GetADUserAttrList.
                return m_pipeProxy.GetADGroupAttrList();
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool IsADUserProperty(string company, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The answer depends only on company and property id.
                return m_pipeProxy.IsADUserProperty(company, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public bool IsADGroupProperty(string company, int propID)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                return m_pipeProxy.IsADGroupProperty(company, propID);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public string GetADUserPropertyValue(string company, int propID, string user)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // The value is read by the service for the given user and returned as a plain
                // string.
                return m_pipeProxy.GetADUserPropertyValue(company, propID, user);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        public string GetADGroupPropertyValue(string company, int propID, string group)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                // Group counterpart of GetADUserPropertyValue, taking a group name.
                return m_pipeProxy.GetADGroupPropertyValue(company, propID, group);
            }
            catch (Exception e)
            {
                String strErr = e.Message;
                throw e;
            }
        }

        #endregion IPropertiesManagement Membres

        /// <summary>
        /// Releases the channel only when a proxy exists. Close is tried first, and Abort is used
        /// when Close fails with a CommunicationException or TimeoutException, since a faulted or
        /// timed-out factory cannot close gracefully. Any other exception from Close propagates and
        /// leaves both fields set. Calling Dispose twice has no further effect because the second
        /// call finds m_pipeProxy null.
        /// </summary>
        public void Dispose()
        {
            // Clean up the helper objects.
            if (m_pipeProxy != null)
            {
                if (m_pipeFactory != null)
                {
                    try
                    {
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
                    // Cleared so that the connect methods start from an empty state.
                    m_pipeFactory = null;
                }
                // m_bConnected is not changed here; the connect methods reset it themselves before
                // rebuilding the channel.
                m_pipeProxy = null;
            }
        }
    }
}
