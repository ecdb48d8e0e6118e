/*
 * Carries a typed asynchronous result plus its error, cancellation flag and user state.
 */
using System;
using System.ComponentModel;
namespace ZalviRo.Builder.WFVManager {
	public class AsyncEventArgs<T>: AsyncCompletedEventArgs {
		private T _result;
		internal AsyncEventArgs(T result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) {
			_result = result;
		}
		public T Result {
			get {
				// Throws when the operation failed or was cancelled, so a bad result is never
				// returned.
				this.RaiseExceptionIfNecessary();
				return _result;
			}
		}
	}
}
