/*
 * Lists, deletes and checks stored per-user token caches.
 */
namespace ZalviRo.MS.OneDrive
{
  internal interface ITokenHlp
  {
    string[] GetStoredUsers();

    void DeleteStoredUser(string user);

    bool HasTokenCacheForUser(string user);
  }
}
