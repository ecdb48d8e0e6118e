/*
 * Declares an empty public class with no members or behavior.
 */
namespace ZalviRo.RENRINO.Output
{
    public class Class1
    {
    }
}
