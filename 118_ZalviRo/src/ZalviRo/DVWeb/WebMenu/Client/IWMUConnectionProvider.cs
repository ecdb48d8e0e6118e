/*
 * Supplies an IWMUConnection to callers that need one.
 */
namespace ZalviRo.DVWeb.WebMenu.Client
{
    public interface IWMUConnectionProvider
    {
        IWMUConnection GetWMUConnection();
    }
}
