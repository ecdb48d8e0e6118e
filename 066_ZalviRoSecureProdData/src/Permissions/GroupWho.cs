/*
 * A Who entry of kind Group. The parameterless form uses an empty group name.
 */
namespace ZalviRo.Secure.ProdData.Permissions
{
    class GroupWho : Who, IWhoBase
    {
        public GroupWho()
            : this(string.Empty)
        {

        }

        public GroupWho(string group)
            : base(PermissionsWho.Group, group)
        {
        }
    }
}
