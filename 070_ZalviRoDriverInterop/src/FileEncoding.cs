/*
 * Declares a COM-visible int enum naming four file formats, each given an explicit value from 0 to
 * 3.
 */
namespace ZalviRo.Driver.Interop {
	#region Usings

	using System;

	using System.Runtime.InteropServices;

	using ZalviRo.Driver.WCF;
	using ZalviRo.Driver.WCF.MenuBuilder;

	#endregion

	#region Extract & Export


	[ComVisible(true), Guid("29C18F3A-24BE-41CC-ADF8-4BB5EE6A9A17")]
	public enum FileEncoding : int {
		JSON = 0,
		Text = 1,
		WFV = 2,
		PNG = 3
	}
	#endregion
}
