/*
 * Declares an empty public class with no members.
 */
namespace ZalviRo.Web.Services.Client
{
    public class Class1
    {
    }
}
