using System.Collections.Generic;
using System.ServiceModel;

//--------------------------------------------------------------------------
// MAIN SERVICE CONTRACT INTERFACE
//--------------------------------------------------------------------------
namespace ZalviRo.Driver.WCF.MenuBuilder
{
    /// <summary>
    /// WCF needs an interface contract to define the service public properties/methods
    /// </summary>
    [ServiceContract]
    public interface IMenuBuilderManager
    {
        /// <summary>
        /// MigrationMode flag will allow you to migrate old settings, particularly
        /// the OWC to (XL) Pivot migration
        /// </summary>
        /// <param name="_oldCustomIcoPath">the old icon path</param>
        [OperationContract]
        void InitMigrationSettings( string _oldCustomIcoPath, string _customIcoPath );

        /// <summary>
        /// Load the web menu
        /// </summary>
        /// <param name="mnuFilePath">menu file to load</param>
        [OperationContract]
        ZalviRoMenu LoadWebMenu( string mnuFilePath );

        /// <summary>
        /// Save the web Menu
        /// </summary>
        /// <param name="zalviroMenu">menu to save</param>
        /// <param name="filepath">file path</param>
        [OperationContract]
        void SaveWebMenu(ZalviRo.Driver.WCF.MenuBuilder.ZalviRoMenu zalviroMenu, string filepath);

        /// <summary>
        /// get all outputFormats
        /// </summary>
        [OperationContract]
        ZalviRoOutputFormat[] GetExportOutputFormats();

        /// <summary>
        /// get query list from a WFV file
        /// </summary>
        /// <param name="wfvFilePath">path to visionID</param>
        /// <returns>arr of queries names</returns>
        [OperationContract]
        string[] GetQueriesNames( string wfvFilePath );

        /// <summary>
        /// get report list from a visionID
        /// </summary>
        /// <param name="wfvFilePath">path to visionID</param>
        [OperationContract]
        string[] GetReportsNames( string wfvFilePath );

        /// <summary>
        /// get cube list from a visionID
        /// </summary>
        /// <param name="wfvFilePath">path to visionID</param>
        [OperationContract]
        string[] GetCubesNames( string wfvFilePath );



        /// <summary>
        /// get All possible MimeTypes
        /// </summary>
        [OperationContract]
        Dictionary<string, string[]> GetAllMimeTypes();
    }
}
