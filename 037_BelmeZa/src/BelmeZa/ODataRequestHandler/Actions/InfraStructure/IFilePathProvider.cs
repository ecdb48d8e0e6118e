/*
 * Contract for an action that produced a file: its path and the content type to send it with.
 */
namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public interface IFilePathProvider
    {
        string FilePath { get; }
        string ContentType { get; }
    }
}
