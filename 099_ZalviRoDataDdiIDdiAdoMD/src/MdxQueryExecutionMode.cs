namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    /// <summary>
    /// How firstData runs an MDX statement (Config key MdxQueryExecutionMode): Default reads through a
    /// cell set only when the statement asks for Formatted_Value, else through a data reader.
    /// </summary>
    public enum MdxQueryExecutionMode
    {
        Default,
        UseExecuteReader,
        UseExecuteCellSet,
    }

    /// <summary>The friendly name of a column of an MDX result, from its dimension or measure path.</summary>
    internal interface IExtractColumnHeader
    {
        string GetFriendlyName(string dimensionOrMeasurePath);
    }
}
