#pragma warning disable CS1591

namespace Interop.MMCSnapInHTMLLink
{
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// FHidden marks the type as hidden in type library browsers. ClassInterfaceType.None stops a
    /// class interface from being generated, so COM clients reach the object only through the
    /// interfaces it implements.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IMMCSnapInHTMLLinkXOEvents_SinkHelper : _IMMCSnapInHTMLLinkXOEvents
    {
        /// <summary>
        /// There is one public delegate field per interface method, and each starts as null.
        /// Assigning a handler enables that method. Delegates are multicast, so if several handlers
        /// are combined with +=, all of them run in order.
        /// </summary>
        public _IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler m_UpdateLocalCopyOfXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler m_NavigateDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler m_UpdateXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler m_UpdateXMLCSInfosDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler m_ExecuteOnXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler m_ControlOnXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler m_GetStatusTextOfXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler m_GetLocalCopyOfXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler m_GetRegisteredXMLCSDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler m_GetRegisteredXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler m_GetChildrenOfOneMMCPathDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler m_GetCurrentMMCPathDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler m_GetCurrentXPathDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler m_GetCurrentInfosDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler m_GetXSLHierarchyOfXMLCEDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler m_SetModifiedFlagDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler m_RestoreBackupDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler m_CheckMonitoringCenterLicenseDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler m_ShowWaitDialogDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler m_CloseWaitDialogDelegate;
        
        public _IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler m_BackupCanBeRestoredDelegate;
        
        /// <summary>
        /// A plain integer that starts at zero. Within this class only the constructor sets it, and
        /// nothing here reads it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The null check decides the whole outcome: with no handler the call does nothing, and
        /// with one the three strings are passed on unchanged. Any exception the handler throws
        /// propagates out of this method.
        /// </summary>
        public void UpdateLocalCopyOfXMLCE(string a, string b, string c)
        {
            if ((this.m_UpdateLocalCopyOfXMLCEDelegate != null))
            {
                this.m_UpdateLocalCopyOfXMLCEDelegate(a, b, c);
                return;
            }
        }

        public void Navigate(string a, string b, int c)
        {
            if ((this.m_NavigateDelegate != null))
            {
                this.m_NavigateDelegate(a, b, c);
                return;
            }
        }

        public void UpdateXMLCE(string a, string b, string c)
        {
            if ((this.m_UpdateXMLCEDelegate != null))
            {
                this.m_UpdateXMLCEDelegate(a, b, c);
                return;
            }
        }

        public void UpdateXMLCSInfos(string a, string b)
        {
            if ((this.m_UpdateXMLCSInfosDelegate != null))
            {
                this.m_UpdateXMLCSInfosDelegate(a, b);
                return;
            }
        }

        /// <summary>
        /// d is passed to the handler by reference, so whatever the handler assigns reaches the
        /// caller. If no handler is set, d keeps the value the caller sent. When several handlers
        /// are combined, each sees the value left by the one before, and the last assignment wins.
        /// </summary>
        public void ExecuteOnXMLCE(string a, string b, string c, ref string d)
        {
            if ((this.m_ExecuteOnXMLCEDelegate != null))
            {
                this.m_ExecuteOnXMLCEDelegate(a, b, c, ref d);
                return;
            }
        }

        /// <summary>
        /// This follows the same ref pattern as ExecuteOnXMLCE, but with an int. A handler that
        /// sets d to 5 makes the caller read 5, and without a handler the caller's value comes back
        /// as it was.
        /// </summary>
        public void ControlOnXMLCE(string a, string b, int c, ref int d)
        {
            if ((this.m_ControlOnXMLCEDelegate != null))
            {
                this.m_ControlOnXMLCEDelegate(a, b, c, ref d);
                return;
            }
        }

        public void GetStatusTextOfXMLCE(string a, string b, ref string c)
        {
            if ((this.m_GetStatusTextOfXMLCEDelegate != null))
            {
                this.m_GetStatusTextOfXMLCEDelegate(a, b, ref c);
                return;
            }
        }

        public void GetLocalCopyOfXMLCE(string a, string b, ref string c)
        {
            if ((this.m_GetLocalCopyOfXMLCEDelegate != null))
            {
                this.m_GetLocalCopyOfXMLCEDelegate(a, b, ref c);
                return;
            }
        }

        /// <summary>
        /// The only argument is the ref string, so this method exists purely to return a value.
        /// With no handler attached, the caller gets back exactly what it passed in.
        /// </summary>
        public void GetRegisteredXMLCS(ref string a)
        {
            if ((this.m_GetRegisteredXMLCSDelegate != null))
            {
                this.m_GetRegisteredXMLCSDelegate(ref a);
                return;
            }
        }

        public void GetRegisteredXMLCE(string a, ref string b)
        {
            if ((this.m_GetRegisteredXMLCEDelegate != null))
            {
                this.m_GetRegisteredXMLCEDelegate(a, ref b);
                return;
            }
        }

        public void GetChildrenOfOneMMCPath(string a, ref string b)
        {
            if ((this.m_GetChildrenOfOneMMCPathDelegate != null))
            {
                this.m_GetChildrenOfOneMMCPathDelegate(a, ref b);
                return;
            }
        }

        public void GetCurrentMMCPath(ref string a)
        {
            if ((this.m_GetCurrentMMCPathDelegate != null))
            {
                this.m_GetCurrentMMCPathDelegate(ref a);
                return;
            }
        }

        public void GetCurrentXPath(ref string a)
        {
            if ((this.m_GetCurrentXPathDelegate != null))
            {
                this.m_GetCurrentXPathDelegate(ref a);
                return;
            }
        }

        public void GetCurrentInfos(ref string a)
        {
            if ((this.m_GetCurrentInfosDelegate != null))
            {
                this.m_GetCurrentInfosDelegate(ref a);
                return;
            }
        }

        public void GetXSLHierarchyOfXMLCE(string a, string b, ref string c)
        {
            if ((this.m_GetXSLHierarchyOfXMLCEDelegate != null))
            {
                this.m_GetXSLHierarchyOfXMLCEDelegate(a, b, ref c);
                return;
            }
        }

        public void SetModifiedFlag(string a, string b)
        {
            if ((this.m_SetModifiedFlagDelegate != null))
            {
                this.m_SetModifiedFlagDelegate(a, b);
                return;
            }
        }

        public void RestoreBackup(string a, string b)
        {
            if ((this.m_RestoreBackupDelegate != null))
            {
                this.m_RestoreBackupDelegate(a, b);
                return;
            }
        }

        /// <summary>
        /// The interface declares b as ref, but the delegate takes it as out. A handler must
        /// therefore assign b before returning and cannot read the value the caller sent. Without a
        /// handler the call is skipped and b stays as the caller set it, so false stays false.
        /// </summary>
        public void CheckMonitoringCenterLicense(string a, ref bool b)
        {
            if ((this.m_CheckMonitoringCenterLicenseDelegate != null))
            {
                this.m_CheckMonitoringCenterLicenseDelegate(a, out b);
                return;
            }
        }

        public void ShowWaitDialog(string a)
        {
            if ((this.m_ShowWaitDialogDelegate != null))
            {
                this.m_ShowWaitDialogDelegate(a);
                return;
            }
        }

        /// <summary>
        /// This method takes no arguments and returns nothing, so its only effect is to invoke the
        /// handler when one is attached.
        /// </summary>
        public void CloseWaitDialog()
        {
            if ((this.m_CloseWaitDialogDelegate != null))
            {
                this.m_CloseWaitDialogDelegate();
                return;
            }
        }

        /// <summary>
        /// As in CheckMonitoringCenterLicense, the ref bool c is passed on as out. The handler's
        /// answer therefore replaces the caller's value outright, while a missing handler leaves c
        /// untouched.
        /// </summary>
        public void BackupCanBeRestored(string a, string b, ref bool c)
        {
            if ((this.m_BackupCanBeRestoredDelegate != null))
            {
                this.m_BackupCanBeRestoredDelegate(a, b, out c);
                return;
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the helper.
        /// </summary>
        internal _IMMCSnapInHTMLLinkXOEvents_SinkHelper()
        {
            // These assignments match the default values the fields would get anyway. A new helper
            // therefore starts with a cookie of zero, and every method does nothing until a
            // handler is assigned.
            this.m_dwCookie = 0;
            this.m_UpdateLocalCopyOfXMLCEDelegate = null;
            this.m_NavigateDelegate = null;
            this.m_UpdateXMLCEDelegate = null;
            this.m_UpdateXMLCSInfosDelegate = null;
            this.m_ExecuteOnXMLCEDelegate = null;
            this.m_ControlOnXMLCEDelegate = null;
            this.m_GetStatusTextOfXMLCEDelegate = null;
            this.m_GetLocalCopyOfXMLCEDelegate = null;
            this.m_GetRegisteredXMLCSDelegate = null;
            this.m_GetRegisteredXMLCEDelegate = null;
            this.m_GetChildrenOfOneMMCPathDelegate = null;
            this.m_GetCurrentMMCPathDelegate = null;
            this.m_GetCurrentXPathDelegate = null;
            this.m_GetCurrentInfosDelegate = null;
            this.m_GetXSLHierarchyOfXMLCEDelegate = null;
            this.m_SetModifiedFlagDelegate = null;
            this.m_RestoreBackupDelegate = null;
            this.m_CheckMonitoringCenterLicenseDelegate = null;
            this.m_ShowWaitDialogDelegate = null;
            this.m_CloseWaitDialogDelegate = null;
            this.m_BackupCanBeRestoredDelegate = null;
        }
    }
}
