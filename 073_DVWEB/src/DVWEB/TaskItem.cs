/*
 * Carries one task's display data: name, type, owner and URL as strings, a numeric run result, a
 * last-error string, and edit, delete and run permission flags. The constructor sets the four
 * strings and the run result; the flags start false and the error stays null until a caller
 * assigns them.
 */
namespace DVWEB
{
    public class TaskItem
    {
        private bool _CanEdit, _CanDelete, _CanRun;
        private string _TaskName = string.Empty;
        private string _TaskType = string.Empty;
        private string _TaskOwner = string.Empty;
        private string _TaskURL = string.Empty;
        /// <summary>
        /// The -1 default is always replaced by the constructor's runResult argument, and RunStatus
        /// reads and writes this same field.
        /// </summary>
        private int _RunResult = -1;
        private string _RunError;


        public TaskItem(string task_name, string task_type, string owner, string url, int runResult)
        {
            TaskName = task_name;
            TaskType = task_type;
            TaskOwner = owner;
            TaskURL = url;
            _RunResult = runResult;
        }

        public string TaskName { get { return _TaskName; } set { _TaskName = value; } }
        public string TaskType { get { return _TaskType; } set { _TaskType = value; } }
        public string TaskOwner { get { return _TaskOwner; } set { _TaskOwner = value; } }
        public string TaskURL { get { return _TaskURL; } set { _TaskURL = value; } }
        public bool CanEdit { get { return _CanEdit; } set { _CanEdit = value; } }
        public bool CanDelete { get { return _CanDelete; } set { _CanDelete = value; } }
        public bool CanRun { get { return _CanRun; } set { _CanRun = value; } }
        public int RunStatus { get { return _RunResult; } set { _RunResult = value; } }
        public string LastError { get { return _RunError; } set { _RunError = value; } }
    }
}
