using ZalviRo.Core.Win32;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Misc;
using ZalviRo.Sap.Client;


namespace ZalviRo.Sap.Client.Config.SapLogon {
    /// <summary>
    /// one configuration item
    /// </summary>
    public interface IOneEntry
    {
        /// <summary>
        /// string description
        /// </summary>
        string Description { get; set; }
        /// <summary>
        /// string host
        /// </summary>
        string Host { get; set; }
        /// <summary>
        /// integer
        /// </summary>
        int SystemNumber { get; }
        /// <summary>
        /// integer
        /// </summary>
        int System { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string Address { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string SystemName { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string MSSrvName { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string MSSrvPort { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string Router { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string Router2 { get; set; }
        /// <summary>
        /// integer
        /// </summary>
        int RouterChoice { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string MSSysName { get; set; }
        /// <summary>
        /// integer
        /// </summary>
        int SessManKey { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string SncName { get; set; }
        /// <summary>
        /// string
        /// </summary>
        string SncChoice { get; set; }
        /// <summary>
        /// non unicode, SapCodePage
        /// </summary>
        string Codepage { get; set; }
        /// <summary>
        /// non unicode, index for SapCodePage search
        /// </summary>
        int CodepageIndex { get; set; }
        /// <summary>
        /// origin of config
        /// </summary>
        string Origin { get; set; }
        /// <summary>
        /// true if LowSpeedConnection
        /// </summary>
        bool LowSpeedConnection { get; set; }
        /// <summary>
        /// true if Utf8Off
        /// </summary>
        bool Utf8Off { get; set; }
        /// <summary>
        /// unicode, SapCodePageUnicode, index for SapCodePageUnicode search
        /// </summary>
        string EncodingID { get; set; }
        /// <summary>
        /// type of shortcut (last or favorite)
        /// </summary>
        int ShortcutType { get; set; }
        /// <summary>
        /// string for shortcut
        /// </summary>
        string ShortcutString { get; set; }
        /// <summary>
        /// string for shortcut
        /// </summary>
        string ShortcutTo { get; set; }
        /// <summary>
        /// string for shortcutwhen shortcutype == last
        /// </summary>
        string ShortcutBy { get; set; }

        /// <summary>
        /// get the string of the router depending RouterChoice
        /// </summary>
        /// <returns></returns>
        string GetRouterString();
    }
}
