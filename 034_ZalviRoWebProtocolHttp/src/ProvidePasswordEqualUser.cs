/*
 * COM-visible IProvidePassword that returns the user name itself as the password, ignoring flags
 * and extra.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Principal;

using System.Web;

using ZalviRo;

namespace ZalviRo.Web.Protocol.Http
{
	[ComVisible(true)]
	[Guid("D1F1C713-3821-41f1-A071-BF0C3B678DCA")]
	public class ProvidePasswordEqualUser : IProvidePassword
	{
		public string GetPassword(string user, int flags, object extra)
		{
			return user;
		}
	}
	
}
