/*
 * Declares an empty public class with no members or behavior.
 */
namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class Class1
    {
    }
}
