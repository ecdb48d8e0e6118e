using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    internal partial class DdiDb
    {
        /// <summary>
        /// Creates the engine's COM server given by its ProgID; where the ProgID is not registered
        /// (no COM here), the class named by the interface's CoClass attribute.
        /// </summary>
        private static TObj Create32BitComObject<TObj>(string id)
        {
            Type type = null;
            try
            {
                type = Type.GetTypeFromProgID(id, false);
            }
            catch (Exception)
            {
            }
            if (type == null)
            {
                var coClass = (CoClassAttribute)Attribute.GetCustomAttribute(typeof(TObj), typeof(CoClassAttribute));
                if (coClass != null)
                    type = coClass.CoClass;
            }
            if (type == null)
                throw new COMException("Class not registered: " + id);
            return (TObj)Activator.CreateInstance(type);
        }
    }
}
