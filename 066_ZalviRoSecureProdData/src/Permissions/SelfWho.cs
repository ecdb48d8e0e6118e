namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Who object which represents the current user.
    /// </summary>
    internal class SelfWho : UserWho, IWhoBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SelfWho(): this(string.Empty, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelfWho(string user, string menu = null) : base(user)
        {
        }

        /// <summary>
        /// Friendly name for permissions type represented by this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Overrides the "Kind.Name" form from Who, so every SelfWho prints as "Self" whatever
            // user name it holds.
            return "Self";
        }
    }

}
