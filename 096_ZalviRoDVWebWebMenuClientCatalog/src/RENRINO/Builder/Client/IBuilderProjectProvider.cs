namespace ZalviRo.RENRINO.Builder.Client
{
    /// <summary>
    /// Opens the report projects that web-menu query items name.
    /// </summary>
    public interface IBuilderProjectProvider
    {
        IBuilderProject GetProject(string filename);
    }

    /// <summary>
    /// A report project: its queries are handed out as the engine's query objects.
    /// </summary>
    public interface IBuilderProject
    {
        object GetQuery(string queryName);
        string GetQueryDetails(object query);
        void SaveXML(object query, string fileName);
    }
}
