/*
 * A check that never triggers: CheckUAL always returns false.
 */
namespace DVWEB
{
    public class IgnoreUAL : ICheckUALAndAdvise
    {
        public bool CheckUAL()
        {
            return false;
        }
    }
}
