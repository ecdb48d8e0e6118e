/*
 * Login validation states; Default aliases NotValidated, whose value is 0.
 */
namespace ZalviRo.Web.Protocol.Http {
    public enum ValidateLoginStatusEnum {
        Default = NotValidated,
        NotValidated = 0,
        Validated = 1,
        Pending = 2,
        Last = 3
    }
}
