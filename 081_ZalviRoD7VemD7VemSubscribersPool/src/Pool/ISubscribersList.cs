namespace ZalviRo.D7Vem.D7VemSubscribersPool.Pool
{
    /// <summary>
    /// Subscribers list.
    /// </summary>
    /// <remarks>
    /// Thread safe list of subscribers.
    /// </remarks>
    public interface ISubscribersList
    {
        /// <summary>
        /// Get the first available subscriber id.
        /// </summary>
        /// <returns>the first available subscriber id.</returns>
        string GetAndRemoveFirst();

        /// <summary>
        /// Inserts a new subscriber id at first.
        /// </summary>
        /// <param name="id">the new subscriber id.</param>
        void InsertFirst(string id);

        /// <summary>
        /// Gets the available subscribers count.
        /// </summary>
        /// <returns>the available subscribers count.</returns>
        int GetAvailableSubscribersCount();

        /// <summary>
        /// Gets the known subscribers count.
        /// </summary>
        /// <returns>the known subscribers count.</returns>
        int GetKnownSubscribersCount();

        /// <summary>
        /// deletes all availale subscribers.
        /// </summary>
        /// <remarks>
        /// Delete all available (not in used) subscribers.
        /// </remarks>
        void DeleteAllAvailableSubscribers();
    }
}
