namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Types of objects here identifying a query. Values are compatible with IOneTableDefinition:Type.
    /// </summary>
    public enum TableTypeEnum : int
    {
        /// <summary>
        /// Compared as an int with IOneTableDefinition.Type, so it must not collide with other
        /// table type values.
        /// </summary>
        Query = 1000000
    }
}
