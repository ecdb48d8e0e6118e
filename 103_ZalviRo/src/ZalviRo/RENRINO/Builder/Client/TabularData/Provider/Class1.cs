/*
 * Declares an empty public class with no members or behavior.
 */
namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider
{
    public class Class1
    {
    }
}
