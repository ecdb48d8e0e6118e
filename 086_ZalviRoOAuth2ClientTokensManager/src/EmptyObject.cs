/*
 * Provides one shared placeholder instance that StateManager stores in place of null state data,
 * so a known state can be told apart from an unknown one.
 */
namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class EmptyObject
    {
        public static EmptyObject Instance { get; set; }

        static EmptyObject()
        {
            Instance = new EmptyObject();
        }
    }
}
