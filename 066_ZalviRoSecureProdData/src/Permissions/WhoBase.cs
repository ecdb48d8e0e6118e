namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Base object which is used to represent a 'WHO' object in various different permissions systems.
    /// </summary>
    internal class WhoBase : IWhoBase
    {
        /// <summary>
        /// The WHO type.
        /// </summary>
        public PermissionsWho Kind
        {
            get; set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WhoBase()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="kind">WHO type.</param>
        public WhoBase(PermissionsWho kind)
        {
            Kind = kind;
        }

        /// <summary>
        /// Compares this instance to another, and returns true if they match.
        /// </summary>
        /// <param name="a">other instance to compare to.</param>
        /// <returns></returns>
        public virtual bool Matches(IWhoBase a)
        {
            // When this side's kind is All, it matches anything without reading a. So x.Matches(y)
            // need not equal y.Matches(x).
            if (Kind == PermissionsWho.All)
            {
                return true;
            }

            // The argument must not be null here, since a.Kind is read directly.
            return a.Kind == Kind;
        }

        /// <summary>
        /// Returns a string representation for this type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Kind.ToString();
        }
    }

}
