/*
 * Creates COM objects from a ProgID registered on the machine; the generic overload casts the new
 * object to the requested interface.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Core {
    public class ActivatorUtilities {
        public static object CreateInstance( string progId) {
            Type t = Type.GetTypeFromProgID( progId);

            // An unknown ProgID yields a null type, which is reported as a COMException that names
            // the ProgID.
            if( null == t)
                throw new COMException( "Progid not found: " + progId);

            return Activator.CreateInstance( t);
        }

        public static TInterface CreateInstance<TInterface>( string progId) {
            return (TInterface)CreateInstance( progId);
        }
    }
}
