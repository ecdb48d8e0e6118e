/*
 * Carries one authentication result, which LoginsCache sends to INotifyAuthenticatedOrNot.Notify
 * for a waiting caller.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Web;

using ZalviRo;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
	public class AuthenticatedOrNotEventArgs : EventArgs
	{
		public bool Authenticated { get; set; }
	}
}
