/*
 * Builds an object of the given type through its public parameterless constructor and returns it
 * cast to the requested interface. The second overload turns the type's GUID into a braced string
 * and forwards to the first.
 */
using System;
using System.Runtime.InteropServices;
using VelreRixexLib;

namespace VelreRix
{
    public static class Helper
    {
        public static TInterface CreateInstance<TInterface>(Type type, string clsid, ref VelreRixexLib.IVelreRix velrerix)
        {
            TInterface tInterface = default(TInterface);

            // The type must have a public parameterless constructor.
            var constructorInfo = type.GetConstructor(Type.EmptyTypes);
            try
            {
                tInterface = (TInterface)constructorInfo.Invoke(new Object [] {});
            }
            catch (COMException)
            {
                throw;
            }
            return tInterface;
        }

        public static TInterface CreateInstance<TInterface>(Type type, ref VelreRixexLib.IVelreRix velrerix)
        {
            return CreateInstance<TInterface>(type, "{" + type.GUID.ToString() + "}", ref velrerix);
        }
    }
}
