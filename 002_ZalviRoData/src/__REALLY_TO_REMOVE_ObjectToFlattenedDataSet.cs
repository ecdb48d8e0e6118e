/*
 * Flattens an object into a DataSet holding one table with exactly one row. The __TO_REMOVE parser
 * returns groups of value descriptors. Each descriptor becomes a column, named by its Header and
 * typed by its Type, and its Value fills the matching cell.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;

using ZalviRo.Data;


namespace ZalviRo.Data
    {
    public class __REALLY_TO_REMOVE_ObjectToFlattenedDataSet : IObjectToDataSet
        {
        public DataSet GenerateDataSet( object obj )
            {
            DataSet dataSet = new DataSet(  );
            DataTable dataTable = dataSet.Tables.Add( "table" );

            Helper.__TO_REMOVE.ColumnsValueManager columnsValueManager = new Helper.__TO_REMOVE.ColumnsValueManager( dataTable);
            Helper.__TO_REMOVE.ParseValuesEnvironment parseValuesEnvironment = new Helper.__TO_REMOVE.ParseValuesEnvironment( columnsValueManager );
            string objectLocalname = "";
            List<Helper.__TO_REMOVE.OneValueInfo[]> oneLineInfos = Helper.__TO_REMOVE.parseObjectProperties( parseValuesEnvironment, obj, objectLocalname, true );
			int nbValues = 0;
            for ( int iObject=0;iObject<oneLineInfos.Count;iObject++)
                foreach (Helper.__TO_REMOVE.OneValueInfo oneValueInfo in oneLineInfos[iObject])
                    {
                    Type type = oneValueInfo.Type;
                    nbValues++;

                    dataTable.Columns.Add( oneValueInfo.Header, type ).MaxLength = -1;
                    }
            

            // The second pass walks the groups in the same order as the column pass, so value j
            // lands in column j. A repeated Header would make the column Add above throw.
            DataRow row = dataTable.NewRow();
            int j = 0;
            for ( int iObject = 0; iObject < oneLineInfos.Count; iObject++ )
                foreach ( Helper.__TO_REMOVE.OneValueInfo oneValueInfo in oneLineInfos[iObject] )
                    row[j++] = Helper.DBNullIfNull(oneValueInfo.Value , false);
            dataTable.Rows.Add( row );
            return dataSet;
            }
        }
    }
