/*
 * Kinds of menu failure: none, generic, or no menu for the user.
 */
namespace ZalviRo.Secure.ProdData.Menus {
    public enum MenuExceptionEnum {

        Zero,
        Generic,
        MenuNotFoundForUser,

    }

}
