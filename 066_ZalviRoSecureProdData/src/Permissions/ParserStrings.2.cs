/*
 * Shared keyword tables, each held as a one-element string array, for words such as Allow, Deny
 * and their (All) forms.
 */
namespace ZalviRo.Secure.ProdData.Permissions
{
    internal class ParserStrings
    {
        /// <summary>
        /// A public static field that can be changed; nothing in this class reads it.
        /// </summary>
        public static bool UsingNewStrings = true;

        /// <summary>
        /// The array references are readonly, but their elements can still be replaced by code in
        /// the assembly.
        /// </summary>
        public static readonly string[] Txt_DeniedAll = { "Deny(All)" };
        public static readonly string[] Txt_Denied = { "Deny" };
        public static readonly string[] Txt_AllowAll = { "Allow(All)" };
        public static readonly string[] Txt_Allow = { "Allow" };
        public static readonly string[] Txt_All = { "All" };
        public static readonly string[] Txt_Self = { "Self" };
        public static readonly string[] Txt_Undefined = { "Undefined" };
        public static readonly string[] Txt_Group = { "Group" };
        public static readonly string[] Txt_GroupsAll = { "*" };
        public static readonly string[] Txt_User = { "User" };
        public static readonly string[] Txt_Menu = { "Menu" };
    }
}
