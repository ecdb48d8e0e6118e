/*
 * Server-side ASP.NET AJAX extender that attaches a client time-picker behavior to any control. It
 * registers the script ~/Scripts/TimePickerExtender.js and describes one behavior of type
 * TimePicker.TimePickerExtender, bound to the target control's client ID. Each property is passed
 * to the client under the same name. The properties have no effect on the server; their values
 * matter only at render time, when GetScriptDescriptors copies them.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
namespace TimePicker.CS
{

    [
    TargetControlType(typeof(Control)),
    ]
    public class TimePickerExtender : ExtenderControl
    {
        /// <summary>
        /// Unless set, Timeout is sent as 200 and CurList1 as -1; the other numbers start at 0, and
        /// the strings and the array start at null.
        /// </summary>
        private int _Timeout = 200;
        private int _NbList1;
        private int _CurList1 =-1;
        private string[] _List1;
        private int _NbList2;
        private string _txtList1;
        private string _ddlList2;
        public int Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }
        public int NbList1
        {
            get { return _NbList1; }
            set { _NbList1 = value; }
        }
        public string[] List1
        {
            get { return _List1; }
            set { _List1 = value; }
        }

        public int NbList2
        {
            get { return _NbList2; }
            set { _NbList2 = value; }
        }

        public int CurList1
        {
            get { return _CurList1; }
            set { _CurList1 = value; }
        }
        public string txtList1
        {
            get { return _txtList1; }
            set { _txtList1 = value; }
        }

        public string ddlList2
        {
            get { return _ddlList2; }
            set { _ddlList2 = value; }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

        }
        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference = new ScriptReference();
            // ResolveUrl turns the app-relative path into one the browser can fetch.
            reference.Path = this.ResolveUrl("~/Scripts/TimePickerExtender.js");
            return new ScriptReference[] { reference };
        }

        protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors(Control targetControl)
        {
            // The descriptor is bound to the target's ClientID, so the behavior attaches to the
            // rendered element of the extended control.
            ScriptBehaviorDescriptor descriptor = new ScriptBehaviorDescriptor("TimePicker.TimePickerExtender", targetControl.ClientID);
            descriptor.AddProperty("Timeout", Timeout);
            descriptor.AddProperty("NbList1", NbList1);
            descriptor.AddProperty("List1", List1);
            descriptor.AddProperty("NbList2", NbList2);
            descriptor.AddProperty("CurList1", CurList1);
            descriptor.AddProperty("txtList1", txtList1);
            descriptor.AddProperty("ddlList2", ddlList2);
          
            return new ScriptDescriptor[] { descriptor };


        }

    }
}
