/*
 * COM-visible read-only view of one table's request: table path, alias, selected fields, and
 * equality predicates given as left field names and right IValue values.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
   [Guid("7D38B0FD-DBD6-49f4-B4CD-534787741D0F")]
   [ComVisible(true)]
   public interface IOneTableDataCOM
   {
      #region Props

      string TablePath { get; }

      string Alias { get; }

      string[] SelectedFields { get; }

      string[] LeftFieldEqualPredicat { get; }

      ZalviRo.D7Sql.Arguments.Values.IValue[] RightFieldEqualPredicat { get; }

      #endregion
   }
}
