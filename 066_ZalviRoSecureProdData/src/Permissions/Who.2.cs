/*
 * Models the who side of a permission rule: either a kind alone, or a kind plus a name for users
 * and groups. Matching runs from the rule toward a candidate. A rule of kind All accepts anything,
 * and otherwise the kinds must be equal. Named rules also compare names ignoring case, and Who
 * trims its name when it is assigned.
 */
namespace ZalviRo.Secure.ProdData.Permissions
{
    internal class WhoBase : IWhoBase
    {
        #region implementation

        public PermissionsWho Kind { get; set; }
        #endregion

        #region constructors

        public WhoBase()
        {}
        public WhoBase(PermissionsWho kind)
        {
            this.Kind = kind;
        }
        #endregion

        #region public interface methods

        public virtual bool Matches(IWhoBase a)
        {
            // A rule of kind All matches any candidate, including null, because the candidate is
            // never read.
            if (Kind == PermissionsWho.All)
            {
                return true;
            }
            return a.Kind == this.Kind;
        }

        public override string ToString()
        {
            return Kind.ToString();
        }

        #endregion
    }

    internal class Who : WhoBase, IWho, IWhoBase
    {
        #region implementation

        private string _Name;

        public string Name
        {
            get { return _Name; }
            // Trimming here means a rule name of " admins " still matches a candidate named
            // "admins".
            internal set { _Name = ((value == null) ? null : value.Trim()); }
        }
        #endregion

        #region constructors

        public Who() { }
        public Who(PermissionsWho kind, string name)
            : base(kind)
        {
            this.Name = name;
        }
        #endregion

        #region public interface methods

        public override bool Matches(IWhoBase a)
        {
            if (!base.Matches(a))
            {
                return false;
            }
            if (a is IWho)
            {
                IWho other = a as IWho;
                // string.Compare with ignoreCase set makes names that differ only in case count as
                // equal, and two null names also compare equal.
                return 0 == string.Compare(other.Name, this.Name, true);
            }
            // Reached when the kinds already agree, or the rule is of kind All, but the candidate
            // carries no name.
            return (a != null);
        }

        public override string ToString()
        {
            return base.ToString() + "." + this.Name;
        }
        #endregion
    }

    internal class GroupWho : Who, IWhoBase
    {
        #region constructors

        /// <summary>
        /// A group built without a name gets an empty name rather than null.
        /// </summary>
        public GroupWho() : this(string.Empty) {}

        public GroupWho(string group)
            : base(PermissionsWho.Group, group)
        {}
        #endregion
    }
}
