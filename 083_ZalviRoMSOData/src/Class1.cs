/*
 * Declares an empty public class that has no members.
 */
namespace ZalviRo.MS.OData
{
    public class Class1
    {
    }
}
