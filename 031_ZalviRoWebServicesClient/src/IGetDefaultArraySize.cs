/*
 * Lets a caller give a default array size for a method.
 */
namespace ZalviRo.Web.Services.Client
{
  public interface IGetDefaultArraySize
  {
    int GetDefaultArraySize(IOneMethodInfo omi);
  }
}
