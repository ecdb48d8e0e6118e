/*
 * Dictionary keyed by SQL level string, holding TablesFieldsAndCriterias, with a lookup taking the
 * level.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
   public interface IMapLevelInSqlToTablesFieldsAndCriterias : IDictionary<string, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias>
   {
      TablesFieldsAndCriterias GetTablesFieldsAndCriterias(string levelInSQl);
   }
}
