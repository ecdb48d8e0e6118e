/*
 * Extension helpers for exceptions: AddMessage appends text to the message by writing a private
 * field located once by reflection, the AggregateException helpers return a rebuilt copy with one
 * more inner exception at the end or front, and the GetMessage overloads format text through
 * ExceptionBase, optionally adding the outer stack trace.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ZalviRo.Core.Exceptions
{
	public static class Extensions
	{
		static FieldInfo _fi_message;

		// --------------------------------------------------
		static Extensions()
		{
			// When the runtime has no such field the lookup yields null and AddMessage does
			// nothing.
			_fi_message = typeof (Exception).GetMember("_message", BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault() as FieldInfo;
		}

		// --------------------------------------------------
		public static void AddMessage(this Exception ex, string msg)
		{
			if (null == _fi_message)
				return;

			// No separator is added: "Failed" plus " (retry)" gives "Failed (retry)".
			string txt = ex.Message + msg;

			_fi_message.SetValue(ex, txt);
		}

		// --------------------------------------------------
		public static AggregateException AddInnerException(this AggregateException aex, Exception ex)
		{
			// The list is copied into a new exception, so aex stays unchanged and callers must
			// keep the return value.
			var lst = aex.InnerExceptions.ToList();
			lst.Add(ex);
			return new AggregateException(aex.Message, lst);
		}

		// --------------------------------------------------
		public static AggregateException InsertInnerException(this AggregateException aex, Exception ex)
		{
			var lst = aex.InnerExceptions.ToList();
			lst.Insert(0, ex);
			return new AggregateException(aex.Message, lst);
		}

		// --------------------------------------------------
		/// <summary>
		/// Get the message of the exception and the inner-exceptions recursively up to 5 levels
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="includeExceptionName"></param>
		/// <param name="maxLevelsToGet"></param>
		/// <param name="manageAggregateException"></param>
		/// <param name="includeCallStack"></param>
		/// <param name="shortenRowsByLineMaxLength"></param>
		/// <returns></returns>
		public static string GetMessage(this Exception ex, bool includeExceptionName = true, int maxLevelsToGet = 5, bool manageAggregateException = true, bool includeCallStack = false, int shortenRowsByLineMaxLength = 0)
		{
			// Fixes includeAllCallStacks as false.
			return GetMessage(ex, false, includeExceptionName, maxLevelsToGet, manageAggregateException, includeCallStack, shortenRowsByLineMaxLength);
		}

        // --------------------------------------------------
		public static string GetMessage(this Exception ex, bool includeAllCallStacks, bool includeExceptionName, int maxLevelsToGet = 5, bool manageAggregateException = true, bool includeCallStack = false, int shortenRowsByLineMaxLength = 0)
		{
            string msg = ExceptionBase.GetMessage(includeAllCallStacks, includeExceptionName, ex, maxLevelsToGet, true);

			// StackTrace is null for an exception never thrown, and only the outer exception's
			// trace is added.
			if (includeCallStack && ex.StackTrace != null)
				msg += System.Environment.NewLine + ex.StackTrace;
            return msg;
		}
	}
}
