/*
 * Checks at run time that a marker attribute type can be resolved and throws if it cannot. A
 * nonzero value for a setting in an ini file skips the check.
 */
using System;
using ZalviRo.dordelix.Misc;
using System.Reflection;

namespace ZalviRo.smartassembly
{
    static internal class Helper
    {

        internal static void CheckCurrentAssemblyIsSmartAssemblied()
        {
            try
            {
                Ini it = new Ini();

                // Any exception from reading the setting is swallowed, so the type check still
                // runs.
                if (it.GetProfileInt("General", "disableCheckCurrentAssemblyIsSmartAssemblied", 0, "ggo.ini") != 0)
                    return;

            }
            catch (Exception)
            {
            }



            // A name without an assembly qualifier is looked up only in the calling assembly and
            // the core library; if the lookup fails, GetType returns null.
            Type ty = Type.GetType("SmartAssembly.Attributes.PoweredByAttribute");
            if ((null == ty))
            {
                throw new Exception(Assembly.GetExecutingAssembly().FullName + " MUST be post-processed with {smartassembly}");
            }

        }

    }
}
