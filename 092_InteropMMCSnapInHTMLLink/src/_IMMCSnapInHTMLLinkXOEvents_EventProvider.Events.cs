namespace Interop.MMCSnapInHTMLLink
{
    /// <summary>
    /// C# reaches an interface event through accessors: each one hands on to the provider's add_/remove_
    /// method of the same event.
    /// </summary>
    internal sealed partial class _IMMCSnapInHTMLLinkXOEvents_EventProvider
    {
        event _IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.UpdateLocalCopyOfXMLCE { add { add_UpdateLocalCopyOfXMLCE(value); } remove { remove_UpdateLocalCopyOfXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.Navigate { add { add_Navigate(value); } remove { remove_Navigate(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.UpdateXMLCE { add { add_UpdateXMLCE(value); } remove { remove_UpdateXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.UpdateXMLCSInfos { add { add_UpdateXMLCSInfos(value); } remove { remove_UpdateXMLCSInfos(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.ExecuteOnXMLCE { add { add_ExecuteOnXMLCE(value); } remove { remove_ExecuteOnXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.ControlOnXMLCE { add { add_ControlOnXMLCE(value); } remove { remove_ControlOnXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetStatusTextOfXMLCE { add { add_GetStatusTextOfXMLCE(value); } remove { remove_GetStatusTextOfXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetLocalCopyOfXMLCE { add { add_GetLocalCopyOfXMLCE(value); } remove { remove_GetLocalCopyOfXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetRegisteredXMLCS { add { add_GetRegisteredXMLCS(value); } remove { remove_GetRegisteredXMLCS(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetRegisteredXMLCE { add { add_GetRegisteredXMLCE(value); } remove { remove_GetRegisteredXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetChildrenOfOneMMCPath { add { add_GetChildrenOfOneMMCPath(value); } remove { remove_GetChildrenOfOneMMCPath(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetCurrentMMCPath { add { add_GetCurrentMMCPath(value); } remove { remove_GetCurrentMMCPath(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetCurrentXPath { add { add_GetCurrentXPath(value); } remove { remove_GetCurrentXPath(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetCurrentInfos { add { add_GetCurrentInfos(value); } remove { remove_GetCurrentInfos(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.GetXSLHierarchyOfXMLCE { add { add_GetXSLHierarchyOfXMLCE(value); } remove { remove_GetXSLHierarchyOfXMLCE(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.SetModifiedFlag { add { add_SetModifiedFlag(value); } remove { remove_SetModifiedFlag(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.RestoreBackup { add { add_RestoreBackup(value); } remove { remove_RestoreBackup(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.CheckMonitoringCenterLicense { add { add_CheckMonitoringCenterLicense(value); } remove { remove_CheckMonitoringCenterLicense(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.ShowWaitDialog { add { add_ShowWaitDialog(value); } remove { remove_ShowWaitDialog(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.CloseWaitDialog { add { add_CloseWaitDialog(value); } remove { remove_CloseWaitDialog(value); } }
        event _IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler _IMMCSnapInHTMLLinkXOEvents_Event.BackupCanBeRestored { add { add_BackupCanBeRestored(value); } remove { remove_BackupCanBeRestored(value); } }
    }
}
