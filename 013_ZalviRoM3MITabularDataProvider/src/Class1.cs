/*
 * Declares an empty public class Class1 in this namespace, with no members.
 */
namespace ZalviRo.M3.MI.TabularData.Provider
{
    public class Class1
    {
    }
}
