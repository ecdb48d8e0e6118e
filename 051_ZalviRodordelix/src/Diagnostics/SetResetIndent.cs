/*
 * Disposable type whose Dispose only sets a flag; any call after the first returns at once.
 */
using System;

namespace ZalviRo.dordelix.Diagnostics
{
    public class SetResetIndent : IDisposable 
    {
        bool _disposed = false;

        public SetResetIndent()
        {
        }

		protected virtual void Dispose(bool disposing) 
		{
			if (_disposed)
				return;
			_disposed = true;
		}
 
		public virtual void Dispose() 
		{
			Dispose(true);
		}
    }
}
