/*
 * Event data carrying a parameter number and the selected indices.
 */
using System;

public class ListValuesEventArgs : EventArgs {
	#region DATA
	private readonly int _ParamNum = -1;
	private readonly int[] _SelectedIndices = new int[0];
	#endregion
	#region CONSTRUCTOR/DESTRUCTOR/IDISPOSABLE
	public ListValuesEventArgs(int ParamNum, int[] SelectedIndices) {
		_ParamNum = ParamNum;
		// The caller's array is stored and returned as the same reference, with no copy, and may
		// be null.
		_SelectedIndices = SelectedIndices;
	}
	#endregion
	#region PROPERTIES
	public int ParamNum {
		get {return _ParamNum;}
	}
	public int[] SelectedIndices {
		get {return _SelectedIndices;}
	}
	#endregion
}
