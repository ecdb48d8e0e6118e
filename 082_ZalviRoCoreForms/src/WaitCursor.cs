using System;
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
    /// <summary>
    /// When the value was disposes from a using statement (or explicitly), sets the active
    /// windows cursor back to the original (typically default...).
    /// Typical usage:
    /// using(new WaitCursor())
    /// {
    ///     Contents of using function that are likely to take a while... 
    ///     i.e. do loading file stuff....
    /// }
    /// The above will surround the contents of the using block by first changing the cursor
    /// to wait...Perform the operation(s), then set the cursor back to it original value.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private bool _disposed;

        private Cursor _currentCursor;
        private Control _control;
        private Cursor _currentControlCursor;

        public WaitCursor()
        {
            _currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public WaitCursor(Cursor c)
        {
            _currentCursor = Cursor.Current;
            Cursor.Current = c;
        }

        /// <summary>
        /// The window's own Cursor is set as well when the window is a Control, because
        /// Cursor.Current alone is reset on the next mouse message. Other IWin32Window types only
        /// change the global cursor.
        /// </summary>
        public WaitCursor(IWin32Window window)
        {
            _currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            Control parent = window as Control;
            _control = parent;
            if (parent != null)
            {
                _currentControlCursor = parent.Cursor;
                parent.Cursor = Cursors.WaitCursor;
            }
        }

        public WaitCursor(Cursor c, IWin32Window window)
        {
            _currentCursor = Cursor.Current;
            Cursor.Current = c;

            Control parent = window as Control;
            _control = parent;
            if (parent != null)
            {
                _currentControlCursor = parent.Cursor;
                parent.Cursor = c;
            }
        }
        /// <summary>
        /// Guarded so that disposing twice does not restore a stale cursor.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                Cursor.Current = _currentCursor;
                if (_control != null) _control.Cursor = _currentControlCursor;
            }
        }
    }
}
