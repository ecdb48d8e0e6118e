/*
 * Environment sharing one level-path map across levels; CurrentFieldsAndCriterias is the entry
 * being filled.
 */
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    class SqlBrowserEnv : ZalviRo.D7Sql.SqlBrowserEnv
    {
        public Dictionary<string, Parameters.TableFieldsAndCriterias> MapLevel2FieldsAndCriterias;
        public TableFieldsAndCriterias CurrentFieldsAndCriterias { get; set; }
    }
}
