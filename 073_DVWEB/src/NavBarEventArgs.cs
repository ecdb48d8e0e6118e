/*
 * Event data carrying a page number, which cannot be negative.
 */
using System;

public class NavBarEventArgs : EventArgs {
	#region DATA
	private readonly uint _NumPage;
	#endregion
	#region CONSTRUCTOR/DESTRUCTOR/IDISPOSABLE
	public NavBarEventArgs(uint NumPage) {
		_NumPage = NumPage;
	}
	#endregion
	#region PROPERTIES
	public uint NumPage {
		get {
			return _NumPage;
		}
	}
	#endregion
}
