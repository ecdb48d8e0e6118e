/*
 * Contract for loading, saving and clearing a stored token, with events for each, and for handing
 * out a mutex that guards token storage.
 */
using System.Threading;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
	public interface IPersistToken
	{
		event TokenLoadedHandler OnTokenLoaded;
		event TokenSavedHandler OnTokenSaved;
		event TokenClearedHandler OnTokenCleared;

		IToken Load();
		void Save(IToken token, TokenSavedReason tokenSavedReason = TokenSavedReason.Generic);

		void Clear(TokenClearedReason tokenClearedReason = TokenClearedReason.Generic);

		Mutex GetTokenStorageMutex(bool lockNow);
	}
}
