/*
 * Password provider that supplies no passwords: every GetPassword call throws
 * NotImplementedException.
 */
using System;

namespace ZalviRo.Web.Protocol.Http
{
    public class ProvidePasswordNone  : IProvidePassword
	{
        public string GetPassword(string user, int flags, object extra)
        {
            throw new NotImplementedException("ProvidePasswordNone does not provide any password");
        }
    }



}
