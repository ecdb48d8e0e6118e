/*
 * COM-visible argument value: its ArgumentType shape is read-only, while the Data payload can be
 * read and replaced.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Sql.Arguments.Values
{
   [Guid("8B2A39B5-F994-47ed-A963-912294404A5A")]
   [ComVisible(true)]
   public interface IValue
   {
      #region Props

      ArgumentTypeEnum ArgumentType { get; }

      object Data { get; set; }

      #endregion

   }
}
