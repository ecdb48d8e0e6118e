/*
 * Declares credential checks and MD5 helpers. Each comes as a short overload and as a longer one
 * that adds an int flags and object extra pair. Passwords arrive either as plain strings or
 * through an IProvidePassword looked up by user name. The hashing overloads choose a text encoding
 * through AuthenticateToolsHashFlagsEnum, where Default and Unicode are both zero.
 */
namespace ZalviRo.Web.Protocol.Http {
	
	public interface IAuthenticateTools {
		bool CheckUserPassword(string username, string password);
		bool CheckUserPassword(string username, string password, int flags, object extra);

		bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword);
		bool CheckUserPassword(string username, string password, IProvidePassword iProvidePassword, int flags, object extra);

		string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags); // hashFlags = Unicode | ISO_8859_1 | UTF_8 | ASCII
		string PerformMD5(string s, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);

		string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags); // hashFlags = Unicode
		string PerformMD5(string format, string username, string password, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);

		string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags); // hashFlags = Unicode
		string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra);
		/// <summary>
		/// Carries two flags/extra pairs: the first works as in the other overloads, and the second
		/// is named for the password provider.
		/// </summary>
		string PerformMD5(string format, string username, IProvidePassword iProvidePassword, AuthenticateToolsHashFlagsEnum hashFlags, int flags, object extra, int iProvidePassordFlags, object iProvidePassordExtra);
	}
}
