using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class RFC_FUNCTION_SEARCHCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		private object[] results;
		
		internal RFC_FUNCTION_SEARCHCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public RFCFUNC[] FUNCTIONS {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RFCFUNC[])(this.results[0]));
			}
		}
	}
}
