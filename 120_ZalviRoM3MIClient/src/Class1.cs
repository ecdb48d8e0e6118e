/*
 * Declares an empty public class with no members, fields or behavior.
 */
namespace ZalviRo.M3.MI.Client
{
    public class Class1
    {
    }
}
