/*
 * Bit flags for field type checks; Zero sets none, and values combine with bitwise OR.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload {

  [Flags]
  public enum FieldCompatibilityCheckMode {
    Zero = 0x0,
    IgnoreFloatAndBigIntIncompatibility = 0x1,
  }

}
