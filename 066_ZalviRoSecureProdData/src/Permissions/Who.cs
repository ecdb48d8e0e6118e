namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// An object which represents a 'who' in many different permissions systems.
    /// </summary>
    internal class Who : WhoBase, IWho, IWhoBase
    {
        private string _Name;

        /// <summary>
        /// The 'name' portion of the base object.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            internal set
            {
                // Trimming makes " bob " and "bob" the same name. Null stays null rather than
                // becoming empty.
                _Name = value == null ? null : value.Trim();
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Who() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="kind">The permissions who object.</param>
        /// <param name="name">The name of the particular instance of the permissions who object.</param>
        public Who(PermissionsWho kind, string name): base(kind)
        {
            Name = name;
        }

        /// <summary>
        /// Compares this instance to another, and returns true if they match.
        /// </summary>
        /// <param name="a">other instance to compare to.</param>
        /// <returns></returns>
        public override bool Matches(IWhoBase a)
        {
            if (!base.Matches(a))
            {
                return false;
            }

            IWho b = a as IWho;
            if (b != null)
            {
                // Names compare ignoring case. Two null names compare equal.
                return (string.Compare(b.Name, Name, true) == 0);
            }
            // A null can only reach this line when this Kind is All, because base.Matches reads
            // a.Kind otherwise. In that case the result is false.
            return (a != null);
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, kind User with name "bob" gives "User.bob".
            return base.ToString() + "." + Name;
        }
    }

}
