/*
 * Handler signature for events raised while waiting for an action to complete.
 */
using System.Security.Permissions;

namespace ZalviRo.Core.Threading
{
    public delegate void WaitingForActionToBeCompletedEventHandler(object sender, WaitForActionToBeCompletedEventsArg args);
}
