namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public interface IFilePathProvider
    {
        string FilePath { get; }

        string ContentType { get; }
    }
}
