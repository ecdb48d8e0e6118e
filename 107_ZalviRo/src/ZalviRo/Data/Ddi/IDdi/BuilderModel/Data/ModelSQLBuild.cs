using System.Linq;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel.Data
{
    /// <summary>
    /// Turns SQL over the model's queries into SQL for the model's data source: each query named
    /// as a table is replaced by its native SQL as a subquery.
    /// </summary>
    internal class ModelSQLBuild
    {
        private readonly ZalviRoProject _project;

        public ModelSQLBuild(ZalviRoProject project)
        {
            _project = project;
        }

        public string BuildGlobalSQL(string sql, string builderModelFile, DDIXLib.IDdi modelDdiCnx)
        {
            var placeHolders = new PlaceHoldersData();
            // Longer names first, so a query whose name ends another's is not cut.
            foreach (string name in _project.GetQueryNames().OrderByDescending(n => n.Length))
            {
                string table = ZalviRo.Data.Helper.AddDelimiter(name);
                if (sql.Contains(table))
                    sql = sql.Replace(table, placeHolders.GetNextPlaceHolder(name));
            }

            return placeHolders.ReplacePlaceHoldersByNativeSQL(sql, _project, modelDdiCnx);
        }
    }

    internal static class DdiExtensions
    {
        /// <summary>The identifier delimiters a driver gives (MI_GETINFO_DELIMITOR).</summary>
        public static char[] GetDelimiters(this DDIXLib.IDdi ddi)
        {
            return ((string)ddi.GetInfo((short)ZalviRo.Data.Ddi.Common.GetInfoEnum.MI_GETINFO_DELIMITOR, 0)).ToCharArray();
        }
    }
}
