using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class RFC_GROUP_SEARCHCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		private object[] results;
		
		internal RFC_GROUP_SEARCHCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public RFCGROUP[] GROUPS {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RFCGROUP[])(this.results[0]));
			}
		}
	}
}
