using System;
using System.Runtime.InteropServices;

namespace QUANELIA
{
	/// <summary>
	/// COM face of DVCert.
	/// </summary>
	[ComVisible(true)]
	public interface IDVCert
	{
		string GetDateTimeSignature(string file, ref DateTime dateTimeSignature);
	}
}
