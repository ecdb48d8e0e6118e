/*
 * Login validation states; Default equals NotValidated, and Last only marks the end.
 */
namespace ZalviRo.Web.Protocol.Http {
	public enum ValidateLoginStatusEnum {
		Default = NotValidated,
		NotValidated = 0,
		Validated,
		Pending,
		Last, // not a value
	}
}
