/*
 * Adds user-flavoured who rules on top of Who. UserWho fixes the kind to User, and SelfWho is a
 * UserWho whose text form is always "Self". Both take their matching unchanged from Who, so kind
 * and case-insensitive name must agree.
 */
namespace ZalviRo.Secure.ProdData.Permissions
{
    internal class UserWho : Who, IWhoBase
    {
        #region constructors

        public UserWho() : this(string.Empty)
        { }

        public UserWho(string user) : base(PermissionsWho.User, user)
        { }
        #endregion

        #region public interface methods

        public override bool Matches(IWhoBase a)
        {
            if (!base.Matches(a))
            {
                return false;
            }
            return true;
        }
        #endregion
    }

    internal class SelfWho : UserWho, IWhoBase
    {
        #region constructors

        public SelfWho() : this(string.Empty, null)
        { }

        public SelfWho(string user, string menu = null) : base(user)
        { }

        #endregion

        #region public interface methods
        public override string ToString()
        {
            string s = "Self";
            return s;
        }
        #endregion
    }
}
