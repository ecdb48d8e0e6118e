using System;

namespace DVBLL
{
    /// <summary>What a user may do with a task or schedule (rights as flags).</summary>
    [Flags]
    public enum DVActionType
    {
        None = 0,
        Edit = 1,
        Delete = 2,
        Run = 4,
        Read = 8,
        Write = 16
    }
}
