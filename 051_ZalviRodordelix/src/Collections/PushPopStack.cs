/*
 * Scoped push: the constructor pushes data onto the given stack and the first Dispose pops the
 * top, so a using block restores the stack on exit.
 */
using System.Collections.Generic;

namespace ZalviRo.dordelix.Collections
{
    public class PushPopStack<T> : System.IDisposable
    {
        System.Collections.Generic.Stack<T> stack;
        private bool _disposed = false;

        public PushPopStack(System.Collections.Generic.Stack<T> stack, T data)
        {
            this.stack = stack;
            stack.Push(data);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                // Pops whatever is on top, which is the pushed item only if inner scopes were
                // disposed first.
                stack.Pop();
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
