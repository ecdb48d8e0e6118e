/*
 * Reads an SAP table through ERPConnect's ReadTable utility and returns a standalone DataTable. A
 * maxRows of -1 switches from reading rows to describing the table: its field list is converted
 * into a DataTable through ObjectToDataSet. Any other value reads rows using the given fields and
 * criteria.
 */
using System.Collections.Generic;
using System.Data;
using ERPConnect;
using ERPConnect.Utils;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using ZalviRo.Data;

namespace ZalviRo.Sap.ERPconnect.Tables
{
    public static class Helpers
    {
        /// <summary>
        /// Return a DataTable for a preconfigured result and max rows returned
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="name"></param>
        /// <param name="fields"></param>
        /// <param name="where"></param>
        /// <param name="maxRows"></param>
        /// <returns></returns>
        public static DataTable ReadTable(R3Connection cnx, string name, string[] fields, string[] where, int maxRows)
        {
            ReadTable dataReader = new ERPConnect.Utils.ReadTable(cnx);
            if (-1 == maxRows)
            {
                dataReader.TableName = name;
                dataReader.RetrieveAllFieldsOfTable();
                ReadTableFieldCollection rtfc = dataReader.Fields;
                DataSet ds = new ObjectToDataSet(rtfc.GetType()).GenerateDataSet(rtfc);
                DataTable rt = ds.Tables[0];
                // A DataTable can belong to only one DataSet, so it is detached before being
                // returned. Its name gets the SAP table as a prefix, for example "MARA - "
                // followed by the generated name.
                ds.Tables.Remove(rt);
                rt.TableName = name + " - " + rt.TableName;
                return rt;
            }
            else
            {
                if (null != fields)
                    foreach (string field in fields)
                        dataReader.AddField(field);
                if (null != where)
                    foreach (string wh in where)
                        dataReader.AddCriteria(wh);
                dataReader.TableName = name;
                // Only reached when maxRows is not -1. Other negative values, such as -5, leave
                // RowCount at the utility's default.
                if (maxRows >= 0)
                    dataReader.RowCount = maxRows;
                dataReader.Run();
                DataTable rt = dataReader.Result;
                rt.TableName = name;
                return rt;
            }
        }
    }
}
