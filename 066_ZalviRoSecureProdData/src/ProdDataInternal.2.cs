/*
 * Exposes a COM-visible entry point that forces a .NET garbage collection in the hosting process.
 */
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.Secure.ProdData
{
    [ComVisible(true)]
    [Guid("4FD866F8-804A-4220-9A56-262960A18BAA")]
    [ComDefaultInterface(typeof(IProdDataInternal))]
    public class ProdDataInternal : IProdDataInternal
    {
        public void Collect(int maxGeneration, GCCollectionMode mode)
        {
            // A negative generation means a collection of all generations. The mode is cast to
            // System.GCCollectionMode by its numeric value.
            if (maxGeneration < 0)
                maxGeneration = GC.MaxGeneration;
            GC.Collect(maxGeneration, (System.GCCollectionMode)mode);
        }
    }
}
