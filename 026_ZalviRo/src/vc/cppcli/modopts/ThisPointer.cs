/*
 * Empty class with only a default constructor and no state.
 */
namespace vc.cppcli.modopts
{
    class ThisPointer
    {
        public ThisPointer()
        {
        }
    }
}
