/*
 * Blocks until a task finishes, pumping Windows Forms messages every 100 ms so a UI thread keeps
 * repainting while it waits.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalviRo.Google.Drive;

internal static class TaskExt
{
    internal static void WaitWithEvents(this Task t)
    {
        while (!t.Wait(100))
        {
            Application.DoEvents();
        }
    }

    internal static T WaitWithEvents<T>(this Task<T> t)
    {
        while (!t.Wait(100))
        {
            Application.DoEvents();
        }
        return t.Result;
    }
}
