#pragma warning disable CS1591

// Declarations of the MMCSnapInHTMLLink type library that the sink helper, the event provider and the
// snap-in (091) use, derived from them: the outgoing interface the sink helper implements, one
// delegate per event, the event interface the provider implements, and the control's interfaces
// with the members the snap-in calls. The native control itself is absent (stand-in:
// stubs/MMCSnapInHTMLLink).
namespace Interop.MMCSnapInHTMLLink
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The control's outgoing interface (IID asked for by the event provider's Init).
    /// </summary>
    [Guid("8D8323EB-5AF8-428D-AF97-AD72977FD4CD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IMMCSnapInHTMLLinkXOEvents
    {
        [DispId(1)]
        void UpdateLocalCopyOfXMLCE(string a, string b, string c);
        [DispId(2)]
        void Navigate(string a, string b, int c);
        [DispId(3)]
        void UpdateXMLCE(string a, string b, string c);
        [DispId(4)]
        void UpdateXMLCSInfos(string a, string b);
        [DispId(5)]
        void ExecuteOnXMLCE(string a, string b, string c, ref string d);
        [DispId(6)]
        void ControlOnXMLCE(string a, string b, int c, ref int d);
        [DispId(7)]
        void GetStatusTextOfXMLCE(string a, string b, ref string c);
        [DispId(8)]
        void GetLocalCopyOfXMLCE(string a, string b, ref string c);
        [DispId(9)]
        void GetRegisteredXMLCS(ref string a);
        [DispId(10)]
        void GetRegisteredXMLCE(string a, ref string b);
        [DispId(11)]
        void GetChildrenOfOneMMCPath(string a, ref string b);
        [DispId(12)]
        void GetCurrentMMCPath(ref string a);
        [DispId(13)]
        void GetCurrentXPath(ref string a);
        [DispId(14)]
        void GetCurrentInfos(ref string a);
        [DispId(15)]
        void GetXSLHierarchyOfXMLCE(string a, string b, ref string c);
        [DispId(16)]
        void SetModifiedFlag(string a, string b);
        [DispId(17)]
        void RestoreBackup(string a, string b);
        [DispId(18)]
        void CheckMonitoringCenterLicense(string a, ref bool b);
        [DispId(19)]
        void ShowWaitDialog(string a);
        [DispId(20)]
        void CloseWaitDialog();
        [DispId(21)]
        void BackupCanBeRestored(string a, string b, ref bool c);
    }

    public delegate void _IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler(string a, string b, string c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler(string a, string b, int c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler(string a, string b, string c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler(string a, string b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler(string a, string b, string c, ref string d);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler(string a, string b, int c, ref int d);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler(string a, string b, ref string c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler(string a, string b, ref string c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler(ref string a);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler(string a, ref string b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler(string a, ref string b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler(ref string a);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler(ref string a);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler(ref string a);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler(string a, string b, ref string c);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler(string a, string b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler(string a, string b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler(string a, out bool b);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler(string a);
    public delegate void _IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler();
    public delegate void _IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler(string a, string b, out bool c);

    /// <summary>
    /// The events of the control, added and removed through _IMMCSnapInHTMLLinkXOEvents_EventProvider.
    /// </summary>
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IMMCSnapInHTMLLinkXOEvents_Event
    {
        event _IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler UpdateLocalCopyOfXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler Navigate;
        event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler UpdateXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler UpdateXMLCSInfos;
        event _IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler ExecuteOnXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler ControlOnXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler GetStatusTextOfXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler GetLocalCopyOfXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler GetRegisteredXMLCS;
        event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler GetRegisteredXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler GetChildrenOfOneMMCPath;
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler GetCurrentMMCPath;
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler GetCurrentXPath;
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler GetCurrentInfos;
        event _IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler GetXSLHierarchyOfXMLCE;
        event _IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler SetModifiedFlag;
        event _IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler RestoreBackup;
        event _IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler CheckMonitoringCenterLicense;
        event _IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler ShowWaitDialog;
        event _IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler CloseWaitDialog;
        event _IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler BackupCanBeRestored;
    }

    /// <summary>
    /// The control's own interface: the members the snap-in calls.
    /// </summary>
    [Guid("3B5F4E0C-7D1A-4C36-9B4E-2F6A0D1C8E51")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMMCSnapInHTMLLinkXO
    {
        [DispId(1)]
        void SetLastError(string Description, int Code);
        [DispId(2)]
        void RegisterInROT();
        [DispId(3)]
        void RevokeFromROT();
    }

    /// <summary>
    /// Coclass interface of the control: its own members and its events; new MMCSnapInHTMLLinkXO()
    /// creates MMCSnapInHTMLLinkXOClass.
    /// </summary>
    [ComImport]
    [Guid("3B5F4E0C-7D1A-4C36-9B4E-2F6A0D1C8E51")]
    [CoClass(typeof(MMCSnapInHTMLLinkXOClass))]
    public interface MMCSnapInHTMLLinkXO : IMMCSnapInHTMLLinkXO, _IMMCSnapInHTMLLinkXOEvents_Event
    {
    }

    /// <summary>
    /// Coclass interface of the factory GetMMCSnapInHTMLLinkXOClass.
    /// </summary>
    [ComImport]
    [Guid("E3A396AB-5CEB-4935-AF53-909834049414")]
    [CoClass(typeof(GetMMCSnapInHTMLLinkXOClass))]
    public interface GetMMCSnapInHTMLLinkXO : IGetMMCSnapInHTMLLinkXO
    {
    }
}
