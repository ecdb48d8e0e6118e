/*
 * Guards startup by requiring a marker attribute type to be loadable, and throws when the type
 * named PoweredByAttribute cannot be found. A nonzero ini setting skips the check; any failure
 * while reading that setting is ignored, and the check runs.
 */
using ZalviRo.dordelix.Misc;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Ini = ZalviRo.Core.Win32.Ini;

namespace ZalviRo.smartassembly
{
    internal static class Helper
    {
        internal static void CheckCurrentAssemblyIsSmartAssemblied()
        {
            try
            {
                if (0 != ((Ini)new dordelix.Misc.Ini()).GetProfileInt("General", "disableCheckCurrentAssemblyIsSmartAssemblied", 0, "selnenor.ini"))
                    return;
            }
            catch
            {
            }
            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and the core library.
            var t = System.Type.GetType("SmartAssembly.Attributes.PoweredByAttribute");
            if (null == t)
                throw new System.Exception(Assembly.GetExecutingAssembly().FullName + " MUST be post-processed with {smartassembly}");
        }
    }
}
