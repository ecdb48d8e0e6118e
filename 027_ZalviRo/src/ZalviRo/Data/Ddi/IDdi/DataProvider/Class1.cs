/*
 * Declares Class1, an empty public class with no members.
 */
namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class Class1
    {
    }
}
