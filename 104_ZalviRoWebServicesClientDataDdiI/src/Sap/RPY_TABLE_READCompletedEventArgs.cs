using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	public class RPY_TABLE_READCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
		private object[] results;
		
		internal RPY_TABLE_READCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState) {
			this.results = results;
		}
		
		/// <remarks/>
		public string Result {
			get {
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}
		
		/// <remarks/>
		public TLINE[] DOCU_TABLE_TECH {
			get {
				this.RaiseExceptionIfNecessary();
				return ((TLINE[])(this.results[1]));
			}
		}
		
		/// <remarks/>
		public RPY_OBJTAB[] DOCU_TABLE_USER {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RPY_OBJTAB[])(this.results[2]));
			}
		}
		
		/// <remarks/>
		public RPY_FIEL[] TABL_FIELDS {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RPY_FIEL[])(this.results[3]));
			}
		}
		
		/// <remarks/>
		public RPY_TABL TABL_INF {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RPY_TABL)(this.results[4]));
			}
		}
		
		/// <remarks/>
		public RPY_TBTECH TABL_TECHNICS {
			get {
				this.RaiseExceptionIfNecessary();
				return ((RPY_TBTECH)(this.results[5]));
			}
		}
	}
}
