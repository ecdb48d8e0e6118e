/*
 * Event data raised by the token stores. Key is the store's unhashed key, and TokenSavedArgs.Token
 * is null when the INI store is asked to save a null token.
 */
using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
    public class TokenLoadedArgs : EventArgs
    {
        public string Key { get; set; }
        public IToken Token { get; set; }
    }

    public class TokenSavedArgs : EventArgs
    {
        public string Key { get; set; }
        public IToken Token { get; set; }
        public TokenSavedReason TokenSavedReason { get; set; }
    }

    public class TokenClearedArgs : EventArgs
    {
        public string Key { get; set; }
        public TokenClearedReason TokenClearedReason { get; set; }
    }
}
