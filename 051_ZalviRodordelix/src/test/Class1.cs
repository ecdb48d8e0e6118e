/*
 * Declares an empty internal class with no members or behavior.
 */
namespace ZalviRo.dordelix.test
{
    class Class1
    {

    }
}
