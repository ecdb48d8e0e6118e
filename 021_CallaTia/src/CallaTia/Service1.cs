/*
 * Declares an empty class Service1 with no members.
 */
namespace CallaTia
{
    class Service1
    {
    }
}
