using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData {
    /// <summary>
    /// Interface which declares the functionalities exposed by ProdData which
    /// are not meant to be exposed to outside
    /// </summary>
    [Guid("E0F99C24-9A15-45FB-9C2C-8040DA718992")]
    [ComVisible(true)]
    public interface IProdDataInternal {

        /// <summary>
        /// Parameters mirror those of a forced garbage collection, using this COM-visible mode enum
        /// rather than System.GCCollectionMode.
        /// </summary>
        void Collect(Int32 maxGeneration, GCCollectionMode mode);

    }

}
