/*
 * Exception that carries a typed category value next to its message; Message appends that value,
 * and GetMessage lists the messages of this exception and its inner exceptions, one per line.
 */
using System;

namespace ZalviRo.Core
{
   public class Exception<TExceptionEnum> : ExceptionBase
   {
      private TExceptionEnum _type;

      public string Msg {get;private set;}
      public Exception(string msg, Exception innerException, TExceptionEnum type)
         : base (msg, innerException)
      {
         _type= type;
         Msg = msg;
      }
      public TExceptionEnum Type
      {
         get { return _type; }
      }

      public override string Message
      {
         get
         {
            // Example: a base message "Disk full" with type Io gives "Disk full (type=[Io])"; a
            // null base message becomes an empty string before the suffix.
            return (base.Message ?? string.Empty) + " (type=[" + _type.ToString() + "])"; ;
         }
      }
      #region GetMessage
      /// <summary>
      /// Get the 'stacked' messages
      /// </summary>
      /// <param name="maxLevelsToGet">Max stacks of messages to get</param>
      /// <returns>Messages</returns>
      public override string GetMessage(int maxLevelsToGet)
      {
         string ret = string.Empty;
         Exception walker = this;
         // The do-while always emits this exception's line, even when maxLevelsToGet is zero or
         // negative; with 2 it emits this level and its direct inner exception.
         do
         {
            ret += walker.Message + Environment.NewLine;
            walker = walker.InnerException;
            maxLevelsToGet--;
         }
         while (walker != null && maxLevelsToGet > 0);
         return ret;
      }
      #endregion
   }
}
