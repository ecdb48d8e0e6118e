/*
 * Event data carrying a chosen time; the constructor always replaces the DateTime.Now default.
 */
using System;

public class TimePickerEventArgs : EventArgs {
	#region DATA
	private readonly DateTime _D = DateTime.Now;
	#endregion
	#region CONSTRUCTOR/DESTRUCTOR/IDISPOSABLE
	public TimePickerEventArgs(DateTime d) {
		_D = d;
	}
	#endregion
	#region PROPERTIES
	public DateTime D {
		get {return _D;}
	}
	#endregion
}
