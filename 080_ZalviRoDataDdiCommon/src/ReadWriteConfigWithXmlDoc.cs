/*
 * Declares an internal class ReadWriteConfigWithXmlDoc that has no members.
 */
namespace ZalviRo.Data.Ddi.Common
{
    class ReadWriteConfigWithXmlDoc
    {
    }
}
