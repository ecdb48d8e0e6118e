namespace ZalviRo.Secure.ProdData
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The different ways in which a garbage collection can be forced.
    /// </summary>
    [Serializable]
    [GuidAttribute("4C96E453-DF87-457A-9177-A147906997AA")]
    [ComVisible(true)]
    public enum GCCollectionMode
    {
        /// <summary>
        /// <para>
        /// The garbage collection has no special behavior and might be blocking.This default option uses the best guess as to the best time to perform a GC. 
        /// </para>
        /// </summary>
        Default = 0,
        /// <summary>
        /// <para>
        /// Forces a blocking garbage collection. 
        /// </para>
        /// </summary>
        Forced = 1,
        /// <summary>
        /// Exposed to COM with fixed numeric values, so existing members must keep their numbers.
        /// </summary>
        Optimized = 2,
    }
}
