// Stand-in for the native MMCSnapInHTMLLink control (absent COM server; its interop declarations are
// 092): the link between the snap-in and the HTML page of its result view. The snap-in registers it
// in the running-object table; the page finds it there, calls the snap-in through the control's
// events (Raise) and reads the last error the snap-in set. Events reach the snap-in through 092's
// event provider and sink helper, as with the COM control.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace Interop.MMCSnapInHTMLLink
{
    public class MMCSnapInHTMLLinkXOClass : MMCSnapInHTMLLinkXO, IConnectionPointContainer, IConnectionPoint
    {
        /// <summary>Controls registered in the running-object table, for pages to find.</summary>
        public static readonly List<MMCSnapInHTMLLinkXOClass> RunningObjects = new List<MMCSnapInHTMLLinkXOClass>();

        private readonly Dictionary<int, _IMMCSnapInHTMLLinkXOEvents> sinks = new Dictionary<int, _IMMCSnapInHTMLLinkXOEvents>();
        private readonly _IMMCSnapInHTMLLinkXOEvents_EventProvider events;
        private int nextCookie = 1;

        public MMCSnapInHTMLLinkXOClass()
        {
            events = new _IMMCSnapInHTMLLinkXOEvents_EventProvider(this);
        }

        public string LastErrorDescription { get; private set; } = "";
        public int LastErrorCode { get; private set; }

        public void SetLastError(string Description, int Code)
        {
            LastErrorDescription = Description;
            LastErrorCode = Code;
        }

        public void RegisterInROT()
        {
            lock (RunningObjects)
            {
                if (!RunningObjects.Contains(this)) RunningObjects.Add(this);
            }
        }

        public void RevokeFromROT()
        {
            lock (RunningObjects)
            {
                RunningObjects.Remove(this);
            }
        }

        /// <summary>The page's call: clears the last error and fires the event on every connected sink.</summary>
        public void Raise(Action<_IMMCSnapInHTMLLinkXOEvents> call)
        {
            SetLastError("", 0);
            List<_IMMCSnapInHTMLLinkXOEvents> connected;
            lock (sinks)
            {
                connected = new List<_IMMCSnapInHTMLLinkXOEvents>(sinks.Values);
            }
            foreach (_IMMCSnapInHTMLLinkXOEvents sink in connected)
            {
                call(sink);
            }
        }

        // connection point of the outgoing interface
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_IMMCSnapInHTMLLinkXOEvents).GUID) throw new ArgumentException("no connection point for " + riid);
            ppCP = this;
        }

        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_IMMCSnapInHTMLLinkXOEvents).GUID; }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                sinks.Add(pdwCookie, (_IMMCSnapInHTMLLinkXOEvents)pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
            {
                sinks.Remove(dwCookie);
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }

        // events, handed on to the event provider
        _IMMCSnapInHTMLLinkXOEvents_Event Events => events;
        public event _IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler UpdateLocalCopyOfXMLCE { add { Events.UpdateLocalCopyOfXMLCE += value; } remove { Events.UpdateLocalCopyOfXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler Navigate { add { Events.Navigate += value; } remove { Events.Navigate -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler UpdateXMLCE { add { Events.UpdateXMLCE += value; } remove { Events.UpdateXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler UpdateXMLCSInfos { add { Events.UpdateXMLCSInfos += value; } remove { Events.UpdateXMLCSInfos -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler ExecuteOnXMLCE { add { Events.ExecuteOnXMLCE += value; } remove { Events.ExecuteOnXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler ControlOnXMLCE { add { Events.ControlOnXMLCE += value; } remove { Events.ControlOnXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler GetStatusTextOfXMLCE { add { Events.GetStatusTextOfXMLCE += value; } remove { Events.GetStatusTextOfXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler GetLocalCopyOfXMLCE { add { Events.GetLocalCopyOfXMLCE += value; } remove { Events.GetLocalCopyOfXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler GetRegisteredXMLCS { add { Events.GetRegisteredXMLCS += value; } remove { Events.GetRegisteredXMLCS -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler GetRegisteredXMLCE { add { Events.GetRegisteredXMLCE += value; } remove { Events.GetRegisteredXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler GetChildrenOfOneMMCPath { add { Events.GetChildrenOfOneMMCPath += value; } remove { Events.GetChildrenOfOneMMCPath -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler GetCurrentMMCPath { add { Events.GetCurrentMMCPath += value; } remove { Events.GetCurrentMMCPath -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler GetCurrentXPath { add { Events.GetCurrentXPath += value; } remove { Events.GetCurrentXPath -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler GetCurrentInfos { add { Events.GetCurrentInfos += value; } remove { Events.GetCurrentInfos -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler GetXSLHierarchyOfXMLCE { add { Events.GetXSLHierarchyOfXMLCE += value; } remove { Events.GetXSLHierarchyOfXMLCE -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler SetModifiedFlag { add { Events.SetModifiedFlag += value; } remove { Events.SetModifiedFlag -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler RestoreBackup { add { Events.RestoreBackup += value; } remove { Events.RestoreBackup -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler CheckMonitoringCenterLicense { add { Events.CheckMonitoringCenterLicense += value; } remove { Events.CheckMonitoringCenterLicense -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler ShowWaitDialog { add { Events.ShowWaitDialog += value; } remove { Events.ShowWaitDialog -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler CloseWaitDialog { add { Events.CloseWaitDialog += value; } remove { Events.CloseWaitDialog -= value; } }
        public event _IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler BackupCanBeRestored { add { Events.BackupCanBeRestored += value; } remove { Events.BackupCanBeRestored -= value; } }
    }
}
