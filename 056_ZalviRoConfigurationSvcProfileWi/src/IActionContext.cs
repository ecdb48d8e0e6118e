/*
 * Defines the logging severity levels and the context an action is given: a logger, a cancellation
 * token and the result it reports.
 */
using System.Threading;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    enum ActionLogLevel
    {
        Information,
        Highlight,
        Warning,
        Error,
        CriticalError,
    }

    interface IActionContext
    {
        void Log(ActionLogLevel level, string message);
        void Log(ActionLogLevel level, string format, params object[] args);
        CancellationToken CancelToken { get; }
        ActionResult Result { get; }
    }
}
