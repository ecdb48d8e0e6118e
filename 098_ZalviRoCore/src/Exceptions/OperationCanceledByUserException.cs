using System;
using System.Threading;

namespace ZalviRo.Core.Exceptions
{
	// --------------------------------------------------
	/// <summary>
	/// When the user canceled an operation. After this exception, handle-state can be "non-closed"; "you're on your own".
	/// </summary>
	public class OperationCanceledByUserException : OperationCanceledException
	{
		/// <summary>
		/// Derived from OperationCanceledException so existing catches for cancellation still catch
		/// it.
		/// </summary>
		public OperationCanceledByUserException()
		{
		}

		public OperationCanceledByUserException(CancellationToken token)
			: base(token)
		{
		}

		public OperationCanceledByUserException(string message)
			: base(message)
		{
		}

		public OperationCanceledByUserException(string message, CancellationToken token)
			: base(message, token)
		{
		}

		public OperationCanceledByUserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public OperationCanceledByUserException(string message, Exception innerException,
												CancellationToken token)
			: base(message, innerException, token)
		{
		}
	}
}
