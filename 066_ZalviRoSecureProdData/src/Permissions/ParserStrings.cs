namespace ZalviRo.Secure.ProdData.Permissions
{
#pragma warning disable 0169
    internal class ParserStrings
    {
        /// <summary>
        /// Static and writable, so changing it affects every reader in the process.
        /// </summary>
        public static bool UsingNewStrings = true;

        public static readonly string[] Txt_DeniedAll = {"Deny(All)" };
        public static readonly string[] Txt_Denied = {"Deny" };
        public static readonly string[] Txt_AllowAll = {"Allow(All)" };
        public static readonly string[] Txt_Allow = {"Allow" };
        public static readonly string[] Txt_All = {"All" };
        public static readonly string[] Txt_Self = {"Self" };
        public static readonly string[] Txt_Undefined = {"Undefined" };
        public static readonly string[] Txt_Group = {"Group" };
        public static readonly string[] Txt_GroupsAll = {"*" };
        public static readonly string[] Txt_User = {"User" };
        public static readonly string[] Txt_Menu = {"Menu" };

    }
#pragma warning restore 0169
}
