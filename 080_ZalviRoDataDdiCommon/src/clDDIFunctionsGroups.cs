/*
 * Declares a public class with no members whose internal constructor stops code in other
 * assemblies from creating instances.
 */
using ZalviRo.Configuration;

using System.Security.AccessControl;
using System.Windows.Forms;

namespace ZalviRo.Data.Ddi.Common
{
    public class clDDIFunctionsGroups
    {
        internal clDDIFunctionsGroups() { }
    }
}
