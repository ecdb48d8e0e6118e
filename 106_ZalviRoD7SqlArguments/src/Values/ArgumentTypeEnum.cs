/*
 * COM-visible shapes of an argument: single, list of singles, range, list of ranges, or complex.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Sql.Arguments.Values
{
   [Guid("FA326A57-904A-4423-B167-B9D04F06CDE5")]
   [ComVisible(true)]
   public enum ArgumentTypeEnum : int
   {
      Zero,
      Single,
      SinglesList,
      Range,
      RangesList,
      Complex
   }
}
