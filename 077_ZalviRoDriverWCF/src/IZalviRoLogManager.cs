using System.ServiceModel;

//--------------------------------------------------------------------------
// MAIN SERVICE CONTRACT INTERFACE
//--------------------------------------------------------------------------

namespace ZalviRo.Driver.WCF
{
    /// <summary>
    /// WCF needs an interface contract to define the service public properties/methods
    /// </summary>
    [ServiceContract()]
    public interface IZalviRoLogManager
    {
        /// <summary>
        /// Log a scheduler info event
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="eventID"></param>
        [OperationContract]
        void LogSchedulerInfo( string sourceItem, int eventID );

        /// <summary>
        /// Log a scheduler error event
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <param name="eventID"></param>
        /// <param name="errMessage"></param>
        [OperationContract]
        void LogSchedulerError( string sourceItem, int eventID, string errMessage);
    }

    /// <summary>
    /// list of id's used to log any d7 tasks/schedules events
    /// </summary>
    public enum D7TasksLogEventID
    {
        /// <summary>
        /// These ids are passed as plain ints through LogSchedulerInfo and LogSchedulerError.
        /// Changing a value changes the id recorded for that event.
        /// </summary>
        TASK_STARTED = 101,

        TASK_COMPLETED = 102,

        TASK_FAILED = 103,

        /// <summary>
        /// Schedule events mirror task events in the same order, offset by 3; for example,
        /// SCHED_STARTED 104 = TASK_STARTED 101 + 3.
        /// </summary>
        SCHED_STARTED = 104,

        SCHED_COMPLETED = 105,

        SCHED_FAILED = 106
    }
}
