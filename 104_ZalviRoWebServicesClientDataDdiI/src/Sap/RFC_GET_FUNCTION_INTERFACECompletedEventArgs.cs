using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class RFC_GET_FUNCTION_INTERFACECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		private object[] results;
		
		internal RFC_GET_FUNCTION_INTERFACECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public RFC_FUNINT[] PARAMS {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RFC_FUNINT[])(this.results[0]));
			}
		}
	}
}
