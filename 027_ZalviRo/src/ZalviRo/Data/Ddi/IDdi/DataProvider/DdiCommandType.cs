/*
 * High-bit values outside CommandType's range, naming table, column and direct-execution commands.
 */
using DDIXLib;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  public enum DdiCommandType
  {
    Tables = 0x10000000,
    Columns = 0x20000000,
    ExecDirect = 0x40000000,
  }
}
