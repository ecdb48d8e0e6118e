/*
 * Carries one schedule's display data as plain strings: name, frequency, comment, status, last and
 * next run times, last run result and error, and a URL. The constructor fills every string field
 * through its property, while the CanEdit, CanDelete and CanRun flags stay false until a caller
 * sets them after construction. Values are stored exactly as given, with no parsing or validation.
 */
namespace DVWEB
{
    public class ScheduleItem
    {
        /// <summary>
        /// The constructor does not assign these, so all three start false and must be set after
        /// construction.
        /// </summary>
        private bool _CanEdit, _CanDelete, _CanRun;
        /// <summary>
        /// These empty defaults are overwritten by the constructor, so a null argument is stored as
        /// null rather than as an empty string.
        /// </summary>
        private string _ScheduleName = string.Empty;
        private string _Frequency = string.Empty;
        private string _Comment = string.Empty;
        private string _ScheduleURL = string.Empty;
        private string _Status = string.Empty;
        // Last Run section
        private string _LastRunTime = string.Empty;
        /// <summary>
        /// Run times are kept as preformatted strings, so no date parsing or comparison happens
        /// here.
        /// </summary>
        private string _NextRunTime = string.Empty;
        private string _LastRunResult = string.Empty;
        private string _LastRunError = string.Empty;

        public ScheduleItem(string sch_name, string frequency, string comment, string sch_status, string sch_LastRunTime, string sch_NextRunTime, string sch_LastRunResult, string sch_LastRunError, string url)
        {
            ScheduleName = sch_name;
            Frequency = frequency;
            Comment = comment;
            Status = sch_status;
            LastRunTime = sch_LastRunTime;
            NextRunTime = sch_NextRunTime;
            LastRunResult = sch_LastRunResult;
            LastRunError = sch_LastRunError;
            ScheduleURL = url;
        }

        public string ScheduleName { get { return _ScheduleName; } set { _ScheduleName = value; } }
        public string Frequency { get { return _Frequency; } set { _Frequency = value; } }
        public string Comment { get { return _Comment; } set { _Comment = value; } }
        public string ScheduleURL { get { return _ScheduleURL; } set { _ScheduleURL = value; } }
        // Last run properties
        public string LastRunTime { get { return _LastRunTime; } set { _LastRunTime = value; } }
        public string NextRunTime { get { return _NextRunTime; } set { _NextRunTime = value; } }
        public string LastRunResult { get { return _LastRunResult; } set { _LastRunResult = value; } }
        public string LastRunError { get { return _LastRunError; } set { _LastRunError = value; } }

        public string Status { get { return _Status; } set { _Status = value; } }
        public bool CanEdit { get { return _CanEdit; } set { _CanEdit = value; } }
        public bool CanDelete { get { return _CanDelete; } set { _CanDelete = value; } }
        public bool CanRun { get { return _CanRun; } set { _CanRun = value; } }
    }
}
