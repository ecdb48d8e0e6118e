using System;
using System.Runtime.InteropServices;
using DDIXLib;

namespace ZalviRo.Data.Ddi.Common;

/// <summary>
/// Infos about an Ddi connection infos.
/// </summary>
[ComVisible(true)]
[Guid("E680B3EE-A3F5-47d4-A235-23A28CEAF085")]
public class InfosInfos : IInfosInfos {
    /// <summary>
    /// Get the name of specified infos.
    /// </summary>
    public string InfoName => String.Empty;
    /// <summary>
    /// The fields are set only in the constructors, so each instance never changes after it is
    /// built.
    /// </summary>
    private DdiConnectionInfos.DdiIds ddiid;
    /// <summary>
    /// Ddi id.
    /// </summary>
    public DdiConnectionInfos.DdiIds DdiId => ddiid;
    /// <summary>
    /// Ddi id name.
    /// </summary>
    public string DdiIdName => ddiid.ToString();
    /// <summary>
    /// This holds the CLR type that the matching get or set info value is converted to or shown as.
    /// </summary>
    private Type type;
    /// <summary>
    /// Type of supported get or set info.
    /// </summary>
    public Type Type => type;
    private string comment;
    /// <summary>
    /// Get or set info documentation.
    /// </summary>
    public string Comment => comment;
    private InfoFlagsEnum flags;
    /// <summary>
    /// Get or set info flags.
    /// </summary>
    public InfoFlagsEnum Flags => flags;
    /// <summary>
    /// Get or set info flags names.
    /// </summary>
    public string FlagsNames => flags.ToString();
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="comment">Comment</param>
    public InfosInfos(Type type, DdiConnectionInfos.DdiIds ddiid, string comment) {
        this.ddiid = ddiid;
        this.type = type;
        // Without explicit flags, Zero is used.
        this.flags = InfoFlagsEnum.Zero;
        this.comment = comment;
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="flags">Flags</param>
    /// <param name="comment">Comment</param>
    public InfosInfos(Type type, DdiConnectionInfos.DdiIds ddiid, InfoFlagsEnum flags, string comment) {
        this.ddiid = ddiid;
        this.type = type;
        this.flags = flags;
        this.comment = comment;
    }
}
/// <summary>
/// Infos about an Ddi connection set info infos.
/// </summary>
[ComVisible(true)]
[Guid("7C5EB389-7AE8-440d-8176-7B9FDB7DF3F4")]
public class SetInfoInfos : InfosInfos, ISetInfosInfos, IInfosInfos
{
    /// <summary>
    /// The set-info identifier; InfoName below reports its enum name.
    /// </summary>
    private SetInfoEnum info;
    /// <summary>
    /// Set info.
    /// </summary>
    public SetInfoEnum Info => info;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="info">Info</param>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="comment">Comment</param>
    public SetInfoInfos(SetInfoEnum info, Type type, DdiConnectionInfos.DdiIds ddiid, string comment) : base(type, ddiid, comment)
    {
        this.info = info;
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="info">Info</param>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="flags">Flags</param>
    /// <param name="comment">Comment</param>
    public SetInfoInfos(SetInfoEnum info, Type type, DdiConnectionInfos.DdiIds ddiid, InfoFlagsEnum flags, string comment) : base(type, ddiid, flags, comment)
    {
        this.info = info;
    }

    /// <summary>
    /// Get the name of specified infos.
    /// </summary>
    public new string InfoName => info.ToString();
}
/// <summary>
/// Infos about an Ddi connection get info infos.
/// </summary>
[ComVisible(true)]
[Guid("9A3FEC40-C115-410f-8F96-00149DBC74FA")]
public class GetInfoInfos : InfosInfos, IGetInfosInfos, IInfosInfos
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="info">Info</param>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="comment">Comment</param>
    public GetInfoInfos(GetInfoEnum info, Type type, DdiConnectionInfos.DdiIds ddiid, string comment) : base(type, ddiid, comment)
    {
        this.info = info;
    }
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="info">Info</param>
    /// <param name="type">Type</param>
    /// <param name="ddiid">DdiId</param>
    /// <param name="flags">Flags</param>
    /// <param name="comment">Comment</param>
    public GetInfoInfos(GetInfoEnum info, Type type, DdiConnectionInfos.DdiIds ddiid, InfoFlagsEnum flags, string comment) : base(type, ddiid, flags, comment)
    {
        this.info = info;
    }
    /// <summary>
    /// The field is declared after the constructors; C# does not care about the order.
    /// </summary>
    private GetInfoEnum info;
    /// <summary>
    /// Get info.
    /// </summary>
    public GetInfoEnum Info => info;

    /// <summary>
    /// Get the name of specified infos.
    /// </summary>
    public new string InfoName => info.ToString();
}
/// <summary>
/// Ddi generic SetInfo&lt;Infos&gt; parameter.
/// </summary>
/// <remarks>Note : this class is necessary to use pointers pp2P of type 'type'.</remarks>
public class SetInfoParameter<type> : IAskShowInfoParameter
{
    /// <summary>
    /// SetInfo infos.
    /// </summary>
    public SetInfoInfos SetInfoInfo;
    /// <summary>
    /// Is called when the SetInfo call needs a choice : pointer or value.
    /// </summary>
    /// <param name="hwnd">Handle of parent window.</param>
    /// <param name="title">Suggested title.</param>
    /// <param name="value">Selected value on success, null otherwise.</param>
    /// <param name="reserved">Option from enum (0 : selected by a value, 1 : selected by a pointer, 4 : canceled).</param>
    /// <param name="extra">Extra reserved parameter.</param>
    /// <returns>True on success, false otherwise.</returns>
    public bool Ask(IntPtr hwnd, string title, out object value, out uint reserved, object extra)
    {
        value = null;
        reserved = 0;
        ZalviRo.dordelix.Gui.Misc.InputBox i = new ZalviRo.dordelix.Gui.Misc.InputBox();
        // A null dialog result means the user cancelled; reserved stays 0 in that case.
        value = i.ShowDlg("value");
        if (null == value)
            return false;
        // The stored value is converted to the generic type argument, replacing the raw dialog
        // result.
        value = ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(type), i.valeur);
        reserved = 0;
        return true;
    }
    /// <summary>
    /// Is called when the SetInfo call needs to show pointer value to the caller.
    /// </summary>
    /// <param name="value">Value to update on success, null after set as pointer(s).</param>
    /// <param name="hwnd">Handle of parent window.</param>
    /// <param name="title">Suggested title.</param>
    /// <param name="extra">Extra reserved parameter.</param>
    public void Show(object value, IntPtr hwnd, string title, object extra)
    {
        // SetInfoInfo has to be assigned before Show is called, because it supplies the caption.
        System.Windows.Forms.MessageBox.Show(Convert.ToString(value), SetInfoInfo.Info.ToString());
    }
}
/// <summary>
/// Ddi generic GetInfoInfo&lt;Infos&gt; parameter.
/// </summary>
/// <remarks>Note : this class is necessary to use pointers pp2P of type 'type'.</remarks>
public class GetInfoParameter<type> : IAskShowInfoParameter
{
    /// <summary>
    /// GetInfo infos.
    /// </summary>
    public GetInfoInfos GetInfoInfo;
    /// <summary>
    /// Is called when the GetInfo call needs a choice : pointer or value.
    /// </summary>
    /// <param name="hwnd">Handle of parent window.</param>
    /// <param name="title">Suggested title.</param>
    /// <param name="value">Selected value on success, null otherwise.</param>
    /// <param name="reserved">Option from enum (0 : selected by a value, 1 : selected by a pointer, 4 : canceled).</param>
    /// <param name="extra">Extra reserved parameter.</param>
    /// <returns>True on success, false otherwise.</returns>
    public bool Ask(IntPtr hwnd, string title, out object value, out uint reserved, object extra)
    {
        // Get calls never prompt; they report success with a null value.
        value = null;
        reserved = 0;
        return true;
    }
    /// <summary>
    /// Is called when the GetInfo call needs to show pointer value to the caller.
    /// </summary>
    /// <param name="value">Value to update on success, null after set as pointer(s).</param>
    /// <param name="hwnd">Handle of parent window.</param>
    /// <param name="title">Suggested title.</param>
    /// <param name="extra">Extra reserved parameter.</param>
    public void Show(object value, IntPtr hwnd, string title, object extra)
    {
        // GetInfoInfo has to be assigned before Show is called, because it supplies the caption.
        System.Windows.Forms.MessageBox.Show(Convert.ToString(value), GetInfoInfo.Info.ToString());
    }
}
/// <summary>
/// Ddi SetInfoString parameter.
/// </summary>
public class SetInfoString : SetInfoParameter<string>
{
}
