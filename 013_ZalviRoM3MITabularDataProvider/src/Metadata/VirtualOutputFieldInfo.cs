namespace ZalviRo.M3.MI.TabularData.Provider.Metadata
{
    /// <summary>
    /// An output field the transaction does not return: the rows provider fills it itself
    /// (the "Result" row).
    /// </summary>
    internal class VirtualOutputFieldInfo : FieldInfo
    {
    }
}
