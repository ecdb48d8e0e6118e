/*
 * Declares an empty public class that has no members.
 */
namespace ZalviRo.TabularData
{
    public class Class1
    {
    }
}
