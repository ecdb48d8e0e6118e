using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
	// this is the class that implements the interface IProvidePassword
	// it is a perfectly valid and practical implementation, 

	[ComVisible(true), Guid("D1F1C713-3821-41f1-A071-BF0C3B678DCA")]
	public class ProvidePasswordEqualUser : ZalviRo.Web.Protocol.Http.IProvidePassword
	{
		/// <summary>
		/// The password equals the user name, so user "demo" must send the password "demo".
		/// </summary>
		public string GetPassword( string user, int flags, object extra )
		{
			return user;
		}
	}
}
