/*
 * Blocks the calling thread until a task finishes, pumping Windows Forms messages between short
 * waits. This is how every Graph call in OneDriveClient waits for its result.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalviRo.MS.OneDrive
{
    using System.Diagnostics.CodeAnalysis;

    internal static class TaskExt
    {
        /// <summary>
        /// Waits in 100 ms slices. While the task runs, other window messages and handlers can
        /// execute on this thread.
        /// </summary>
        internal static void WaitWithEvents(this Task t, int delay = 100)
        {
            while (!t.Wait(delay))
            {
                Application.DoEvents();
            }
        }

        [SuppressMessage("ReSharper", "RedundantLambdaSignatureParentheses")]
        internal static T WaitWithEvents<T>(this Task<T> t, int delay = 100)
        {
            while (!t.Wait(delay))
            {
                Application.DoEvents();
            }

            // A faulted task makes Wait or Result throw an AggregateException, which GetMessage
            // expands entry by entry.
            return t.Result;
        }
    }
}
