/*
 * Event data carrying an error text; the constructor always overwrites the empty default.
 */
using System;

public class SetErrorEventArgs : EventArgs {
	#region DATA
	private readonly string _Error = string.Empty;
	#endregion
	#region CONSTRUCTOR/DESTRUCTOR/IDISPOSABLE
	public SetErrorEventArgs(string error) {
		_Error = error;
	}
	#endregion
	#region PROPERTIES
	public string Error {
		get {return _Error;}
	}
	#endregion
}
