using System;

namespace ZalviRo.Web.Protocol.Http
{
	// this class provides no implementation, this is by design, it's a do nothing interface
	// no sense removing this class JUST BECAUSE it does no implementation...
	//   if you remove it, people that would use CustomAuthentication but decide that they don't need
	//   a IProvidePassword implementation would have to provide one by themselves for practical reasons
	//
	//   so, please always keep it there...
	public class ProvidePasswordNone : IProvidePassword
	{
		/// <summary>
		/// This is the section's default provider. Password validation through
		/// ValidateUsernamePasswordWithIProvidePassword throws until another provider is
		/// configured.
		/// </summary>
		public string GetPassword( string user, int flags, object extra )
		{
			throw new NotImplementedException( "ProvidePasswordNone does not provide any password" );
		}
	}
}
