/*
 * Declares ThisPointer, an internal class with only an empty public constructor.
 */
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Security;

namespace vc.cppcli.modopts
{
    internal class ThisPointer
    {
    	public ThisPointer()
    	{
    	}
    }
}
