using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Core
{
    /// <summary>
    /// Utilities for creating COM objects from their ProgIDs.
    /// </summary>
    public class ActivatorUtilities
    {
        /// <summary>
        /// Creates an instance of an object from a progId. 
        /// </summary>
        /// <param name="progId">The programmatic identifier of the COM class.</param>
        /// <returns></returns>
        /// <exception cref="System.Runtime.InteropServices.COMException"></exception>
        public static object CreateInstance(string progId)
        {
            // GetTypeFromProgID returns null for an unregistered ProgID instead of throwing. The
            // check turns that into a COMException that names the ID.
            Type connCacheType = Type.GetTypeFromProgID(progId);
            if (null == connCacheType)
                throw new COMException("Progid not found: " + progId);
            return  Activator.CreateInstance(connCacheType);
        }
        /// <summary>
        /// Creates a generic instance from a progId.
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="progId"></param>
        /// <returns></returns>
        public static TInterface CreateInstance<TInterface>(string progId)
        {
            // The cast throws InvalidCastException when the created object does not support
            // TInterface.
            return (TInterface)CreateInstance(progId);
        }
    }
}
