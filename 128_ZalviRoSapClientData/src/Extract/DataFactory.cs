/*
 * Turns a request for one table into data by looking at the first component of the table's path.
 * DataFactory holds the level definitions, connection provider, options and data environment, and
 * hands all of them to a new Data object on each GetIExtractData call. Data.Execute strips
 * double-quote delimiters from the path and passes the request to the Cubes, Queries or RFC
 * extractor. Any other first component throws. DataEnv has only an empty constructor.
 */
using System;

using Enum = System.Enum;

using ZalviRo.Data.Catalog;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

using ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract;

namespace ZalviRo.Sap.Client.Data.Extract
{
    class DataEnv    
    {
        public DataEnv() { }
    }

    class DataFactory :
        DataFactoryBase,
        ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.ISubLevelExtractDataFactory
    {
        IR3connectionProvider cnxProvider;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
        IDataEnv iDataEnv;

        bool globalArea
        {
            // True when the GlobalArea bit is set in the options bitmask.
            get { return (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0; }
        }


        public DataFactory(ILevelsDefinitions levelsDefinitions, IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options, IDataEnv iDataEnv)
            : base(levelsDefinitions)
        {
            this.cnxProvider = cnxProvider;
            this.options = options;
            this.iDataEnv = iDataEnv;
        }

        public ZalviRo.D7Sql.Arguments.Execute.IExtractData GetIExtractData()
        {
            R3connection cnx = cnxProvider.GetR3connection();
            // Each call builds a new Data that shares this factory's definitions, provider,
            // options and environment.
            return new Data(levelsDefinitions, cnxProvider, options, iDataEnv);
        }
    }

    class Data :
        ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract.DataBase,
        ZalviRo.D7Sql.Arguments.Execute.IExtractData
    {
        protected ILevelsDefinitions levelsDefinitions;

        IR3connectionProvider cnxProvider;
        IDataEnv iDataEnv;

        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        bool globalArea
        {
            get { return (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0; }
        }

        public Data(ILevelsDefinitions levelsDefinitions, IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options, IDataEnv iDataEnv)
            : base(nullOrParent(levelsDefinitions))
        {
            this.levelsDefinitions = levelsDefinitions;
            this.cnxProvider = cnxProvider;
            this.options = options;
            this.iDataEnv = iDataEnv;
        }

        public ZalviRo.Data.Reader.Reusable.IReusableDataReader Execute(ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
        {
            string[] path = getMyLevelComponents(oneTableData);

            // Quotes are removed so that a first component written as "Cubes" in double quotes
            // still matches the case labels below.
            path = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(path, '"');

            // The match is case-sensitive. The Cubes extractor receives the options, while Queries
            // and RFC receive their own sub-environment from iDataEnv.
            switch (path[0])
            {
                case "Cubes":
                    return new ZalviRo.Sap.Client.Data.Cubes.Extract.Data(levelsDefinitions, cnxProvider, options).Execute(oneTableData);
                case "Queries":
                    return new ZalviRo.Sap.Client.Data.Queries.Extract.Data(levelsDefinitions, cnxProvider, iDataEnv.QueriesIDataEnv).Execute(oneTableData);
                case "RFC":
                    return new ZalviRo.Sap.Client.Data.Rfc.Extract.Data(levelsDefinitions, cnxProvider, iDataEnv.RfcsIDataEnv).Execute(oneTableData);
                default:
                    // Any first component other than the three exact names ends the read with
                    // UnsupportedNodeType.
                    throw new ZalviRoSapClientDataException("Unsupported node type [" + path[0] + "]", ZalviRoSapClientDataExceptionEnum.UnsupportedNodeType);
            }
        }
    }
}
