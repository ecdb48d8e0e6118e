/// <summary>
/// ICheckUALAndAdvise strategies: one delegates to Global with the stored context and user, the
/// other always returns false without checking.
/// </summary>
public class CheckUALAndRedirectIfRequired : ICheckUALAndAdvise {
	#region DATA
	private System.Web.HttpContext context;
	private DVBLL.DVUser dvUser;
	#endregion
	#region CONSTRUCTOR/DESTRUCTOR/IDISPOSABLE
	public CheckUALAndRedirectIfRequired(System.Web.HttpContext context, DVBLL.DVUser dvUser) {
		this.context = context;
		this.dvUser = dvUser;
	}
	#endregion
	#region METHOD
	public bool DontUpdateUAL { get; set; }
	#endregion
	#region INTERFACE METHOD
	public bool CheckUAL() {
		// The third argument is the negation of DontUpdateUAL, so it is true unless the caller
		// sets that property.
		return DVWEB.Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(context, dvUser, !DontUpdateUAL);
	}
	#endregion
}
public class IgnoreUAL : ICheckUALAndAdvise {
	#region INTERFACE METHOD
	public bool CheckUAL() {
		return false;
	}
	#endregion
}
