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
    }
}
