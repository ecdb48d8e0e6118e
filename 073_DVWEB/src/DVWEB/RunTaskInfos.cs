/*
 * Holds a DVBLL task status value alongside free-text details.
 */
using DVBLL;

namespace DVWEB
{
    public class RunTaskInfos
    {
        public TASK_STATUS status;
        public string details;
    }
}
