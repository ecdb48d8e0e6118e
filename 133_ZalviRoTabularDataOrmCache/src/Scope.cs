namespace ZalviRo.TabularData.OrmCache
{
    /// <summary>
    /// Explicit values so stored numbers keep their meaning.
    /// </summary>
    public enum Scope
    {
        User = 0,
        Global = 1,
        Group = 2,
        Memory = 3,
        UserOrGlobal = 4,
        /// <summary>
        /// Read straight from the source (the data cache answers null).
        /// </summary>
        NoCaching = 5,
        /// <summary>
        /// In memory, for the current process (session) only.
        /// </summary>
        Process = Memory,
        /// <summary>
        /// What an empty &lt;scope&gt; means: by user or for all users, chosen by the cache rules.
        /// </summary>
        Default = UserOrGlobal,
    }
}
