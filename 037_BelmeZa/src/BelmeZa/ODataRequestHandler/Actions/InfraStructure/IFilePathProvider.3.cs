/*
 * Exposes a file path and its content type as read-only properties.
 */
using System.Web;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
  public interface IFilePathProvider
  {
    string FilePath { get; }
    string ContentType { get; }
  }
}
