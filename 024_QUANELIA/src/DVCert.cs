/*
 * Reads a file's signature date through WinTrustWrapper into the ref argument and reports errors
 * as text: null means success, and otherwise the exception message is returned.
 */
using System;
using System.Runtime.InteropServices;
using DVWinTrust;

namespace QUANELIA
{
	[Guid("20FC8CBE-0F6F-483c-B0A6-D762C72E0D71")]
	[ComVisible(true)]
	public class DVCert : IDVCert
	{
        public string GetDateTimeSignature(string file, ref DateTime dateTimeSignature)
		{
			using (WinTrustWrapper DVWT = new WinTrustWrapper())
			{
				try
				{
					DVWT.GetDateTimeSignature(file, ref dateTimeSignature);
					return null;
				}
				catch (Exception e)
				{
					return e.Message;
				}
			}
		}
	}
}
