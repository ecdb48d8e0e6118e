namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Who object which represents a specific user.
    /// </summary>
    internal class UserWho : Who, IWhoBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public UserWho():this(string.Empty)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="user">name of a user / application or other name.</param>
        public UserWho(string user): base(PermissionsWho.User, user)
        {
        }

        /// <summary>
        /// Returns true if the two instances are equal.
        /// </summary>
        /// <param name="a">other instance to compare to.</param>
        /// <returns></returns>
        public override bool Matches(IWhoBase a)
        {
            // Adds no check of its own. The result is the same as Who.Matches: same kind, or All
            // on this side, plus a case-insensitive name match.
            if (!base.Matches(a))
            {
                return false;
            }

            return true;
        }
    }

}
