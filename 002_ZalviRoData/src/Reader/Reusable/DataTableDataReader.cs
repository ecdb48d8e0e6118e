/*
 * Presets the cached table, so every reader comes from dt, never the wrapped null reader.
 */
using System.Data;

namespace ZalviRo.Data.Reader.Reusable
{
    public class DataTableDataReader : ZalviRo.Data.Reader.Reusable.DataReader
    {
        public DataTableDataReader(System.Data.DataTable dt) 
            : base(dt.TableName, null)
        {
            this.dt = dt;

        }
    }
}
