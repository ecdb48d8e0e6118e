using D7VEMLib;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    /// <summary>
    /// Interface with D7 VEM subscribers pool office manager implementation notions.
    /// </summary>
    [ComVisible(true)]
    [Guid("FFAF5B2B-C15E-4f04-BF77-0DCD797BF22F")] // GUID_Id7vemSPOffice
    public interface Id7vemSPOffice
    {
        /// <summary>
        /// Gets the calling thread identifier associated with the object that represent the subscribers pool.
        /// </summary>
        /// <returns>The thread id.</returns>
        /// <remarks>
        /// Because each instance of subscribers pool is dedicated to one thread, collaboration between threads must be done by this way.
        /// 
        /// The Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess flags can be used to
        /// allow to share d7VEM interface implementation object with two (or more) thread involved.
        /// 
        /// The advantage expected are:
        /// - minimize memory consumption
        /// - prefer "in process" rather than "inter threads" when possible
        /// </remarks>
        uint GetThreadId();


        /// <summary>
        /// Gets the avalaible subscribers count.
        /// </summary>
        /// <returns>The count value.</returns>
        int GetAvailableSubscribersCount();

        /// <summary>
        /// Gets the known subscribers count.
        /// </summary>
        /// <returns>The count value.</returns>
        int GetKnownSubscribersCount();

        /// <summary>
        /// Gets the active (count+1) subscribers count.
        /// </summary>
        /// <returns>The count value.</returns>
        int GetActiveSubscribersCount();

        /// <summary>
        /// Modify the flags.
        /// </summary>
        /// <param name="remove">flags to remove</param>
        /// <param name="add">flags to add</param>
        /// <param name="extra">extra remove to add</param>
        /// <remarks>
        /// Flags management :
        /// 
        /// - Flags Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess is enabled when the first
        /// Subcribe() method is called: at the first time, a new instance is created and used in process.
        /// 
        /// - Flags Id7vemSPOfficeSetFlagsEnum.DisableAutomaticGCCollect: cannot and
        /// mustn't by disabled/enabled.
        /// </remarks>
        void ModifyFlags(int remove, int add, object extra);

        /// <summary>
        /// Garbage collect.
        /// </summary>
        /// <param name="flags">
        /// flags ( <see cref="Id7vemSPOfficeGC_CollectFlags"/>)
        /// </param>
        /// <param name="extra">
        /// reserved for future use: typically a System.Threading.CancellationToken.
        /// </param>
        void GC_Collect(int flags, object extra);
    }
}
