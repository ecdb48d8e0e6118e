/*
 * Checks a plain user name and password pair and returns a bool.
 */
namespace ZalviRo.Web.Protocol.Http {
	public interface IValidateUsernamePassword {
		bool Validate(string username, string password);
	}
}
