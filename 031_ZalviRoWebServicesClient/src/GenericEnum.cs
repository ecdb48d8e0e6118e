using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace ZalviRo.Web.Services.Client
{
  /// <summary>
  /// The GUID identifies this interface to COM clients. Changing it breaks those clients.
  /// </summary>
  [ComVisible(true)]
  [Guid("E8A2C06D-1806-4fba-9EFD-4F2BDA227C26")]
  public interface IPropertyNode
  {
    IPropertyNode[] Children { get; }
    string Name { get; }
    object Value { get; set; }
    ITypeInformation TypeInformation { get; }
    string xml { get; }
    void ResizeArray(int newSize);
    void CreateNewValue();
  }

  [ComVisible(true)]
  [Guid("8F574852-4982-40b3-B4C8-33DAC13FD82A")]
  public interface IServicesDescription
  {
    IOneServiceDescription[] Services { get; }
    /// <summary>
    /// Give the URL of the Service.
    /// </summary>
    string Url { get; }
  }

  [ComVisible(true)]
  [Guid("D35788AD-C738-4042-9405-2AA00EA27AA5")]
  public interface IOneServiceDescription
  {
    string Url
    {
      get;
      set;
    }
    int Timeout
    {
      get;
      set;
    }

    string Name { get; }
    IOneMethodInfo[] Methods { get; }
    Type GetServiceType(IGetServiceTypeAndObj iGetServiceTypeAndObj);
    object GetServiceObj(IGetServiceTypeAndObj iGetServiceTypeAndObj);
    string GetMethodDocumentation(string methodName);
    ZalviRo.Data.DataColumnExtendedProperties.IUpdateDataColumn GetIUpdateDataColumn(IOneMethodInfo omi);
    System.Reflection.Assembly GetServiceAssembly(IGetServiceTypeAndObj iGetServiceTypeAndObj);
  }

  [ComVisible(true)]
  [Guid("46961C1F-E011-4a42-B438-B463BBE7823F")]
  public interface IOneMethodInfo
  {
    string Name { get; }
    string Documentation { get; }
    /// <summary>
    /// Contains the properties, we want to send to the service.
    /// </summary>
    IPropertyNode[] Properties { get; }
    /// <summary>
    /// <para>Contains the parameters for methods that needs them.</para>
    /// <para>parameters are properties as Parameters derived from Properties.</para>
    /// </summary>
    IPropertyNode[] Parameters { get; }
    string xml { get; }
    /// <summary>
    /// Get the INodePathAndPropertyNodeContainer.
    /// </summary>
    /// <returns></returns>
    INodePathAndPropertyNodeContainer[] GetPropertiesAndParametersAsFlatArray();
    ZalviRo.Data.Objects.ObjectToDatasetGeneratedInfos CreateReturnValueInfos();
    /// <summary>
    /// To lazy load
    /// </summary>
    void LoadMethodInfo();
    /// <summary>
    /// Return the type of the Method.
    /// </summary>
    Type ReturnType { get; }
    OneServiceDescription ServiceDescription { get; }
    System.Collections.Generic.Dictionary<string, ZalviRo.Data.Objects.ObjectToDatasetGeneratedInfos> CreateParametersInfosMap();
    List<PropertyNodeXO> GetParametersRootNodes();
    OneParameterContainer[] CreateNewParameters();
    object InvokeMethod(OneParameterContainer[] parameters, Invoke.IInvokeHelpers iInvokeHelpers);
    OneMethodInfoXO GetOneMethodInfoXO();
    System.Reflection.MethodInfo Mi { get; }
    System.Reflection.Assembly Assembly { get; }
  }
  [ComVisible(true)]
  [Guid("FB2CCF42-45FC-4a7a-9277-4C61B4CC7BF5")]
  public interface IServicesDescriptionFactory
  {
    IServicesDescription LoadServiceDescription(string uri, string protocolName, bool bLoadMethodsInfo);
  }

  [ComVisible(true)]
  [Guid("6D13F65F-367C-49b0-9055-06E718D5DDA6")]
  public interface IOneMethodInfoFactory
  {
    IOneMethodInfo CreateFromXML(string xml);
  }

  /// <summary>
  /// A flags enum, so values can be combined. For example, 3 means Trace plus
  /// ReworkSAPR3EnterpriseMessages.
  /// </summary>
  [Flags]
  public enum SoapExtensionsConfigEnum
  {
    Default = 0,
    Trace = 1,
    ReworkSAPR3EnterpriseMessages = 2
  }

  [ComVisible(true)]
  [Guid("E1C2FA3E-1D63-4e28-94BC-799EB67DB181")]
  public interface INodePathAndPropertyNodeContainer
  {
    /// <summary>
    /// Give the Path as a string from root.
    /// </summary>
    string Path { get; }
    /// <summary>
    /// Return the property node concerned.
    /// </summary>
    IPropertyNode Node { get; }
  }


  /// <summary>
  /// Give an object that contains enough methods to update the lonely soap header present in client object
  /// and apply the current configuration defined with CredentialType and TraceExtension on OneServiceDescription. 
  /// </summary>
  public interface IGetServiceTypeAndObj
  {
    /// <summary>
    /// Give the Type of the client.
    /// </summary>
    /// <returns></returns>
    Type GetServiceType();
    /// <summary>
    /// Create the Object of the client service.
    /// </summary>
    /// <returns></returns>
    object CreateServiceObjInstance();
    System.Reflection.Assembly Assembly { get; }
  }

  [ComVisible(true)]
  [Guid("72997957-1A52-44c7-B226-37B8C0DE4D25")]
  public interface ITypeInformation
  {
    string Name { get; }
    /// <summary>
    /// For example, System.Double, cannot be NULL !
    /// </summary>
    string FullName { get; }
    bool IsArray { get; }
    bool IsEnum { get; }
    bool IsWritable { get; }
    string[] KnownValues { get; }

    TypeInformationXO ElementInformation { get; }
  }

  public enum ParameterDirectionEnum
  {
    UNDEFINED = 0,
    /// <summary>
    /// Values follow in order from 1, so In is 1, Out is 2 and InOut is 3.
    /// </summary>
    In,
    Out,
    InOut
  }
  public enum NodeType
  {
    UNDEFINED = 0,
    /// <summary>
    /// The Node is a ROOT node.
    /// ( see child type )
    /// </summary>
    ROOT,
    /// <summary>
    /// Node have an instance but type is Array.
    /// </summary>
    Array,
    /// <summary>
    /// Node can never be ARRAY or have container
    /// </summary>
    Container,
    /// <summary>
    /// Node is not an array 
    /// and have a container
    /// </summary>
    Element,
    /// <summary>
    /// Node have an instance but type is Array.
    /// This is the containers used to fill arrays.
    /// </summary>
    ArrayElement,
    /// <summary>
    /// Node not null, same as containerType but probably shouldn't be there ... 
    /// </summary>
    Parameter,

    /// <summary>
    /// Declared in the main Description, means we can edit and push it to the server.
    /// </summary>
    ServWritableProp,

    /// <summary>
    /// Declared like the main SD, and override a value but means in fact, this one is empty, no one contrary to servWritableProp.
    /// </summary>
    ServHierarchyProp,

    /// <summary>
    /// Declared in the main Description, means we can edit and push it to the server.
    /// </summary>
    ServWritableParameterProp,

    /// <summary>
    /// Declared like the main SD, and override a value but means in fact, this one is empty, no one contrary to servWritableProp.
    /// </summary>
    ServHierarchyParameterProp,

    /// <summary>
    /// ReturnType
    /// </summary>
    ReturnValue
  }

  public enum NotSupportedExceptionType
  {
    MultiDimArrays,
    CantResizeNonArray,
    CantGetSizeOnNonArray
  }


  public enum InvokeExceptionType
  {
    MethodInfoIsNull,
    ServiceDescriptionIsNull,
    ServiceObjectIsNull
  }

  /// <summary>
  /// The current type of
  /// return for methods that return 
  /// something other than row result as return
  /// </summary>
  public enum TreatObjectReturnValueAs
  {
    /// <summary>
    /// Consider all the public properties
    /// of the object returned
    /// as columns in the dataset.
    /// </summary>
    Default = 0
  }
  /// <summary>
  /// The current type of
  /// return for methods that return 
  /// something other than row result as return
  /// </summary>
  public enum TreatArrayReturnValueAs
  {
    /// <summary>
    /// 0 is also the value a field of this enum type holds before it is set.
    /// </summary>
    Default = 0,
    /// <summary>
    /// List of DataSet.
    /// </summary>
    SQL2005_ALL_RESULTS = 1
  }
}
