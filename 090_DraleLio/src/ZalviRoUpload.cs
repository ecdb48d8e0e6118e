/*
 * Decrypts the password, logs in, uploads the source file to the destination, then logs out.
 */
using System;
using System.Runtime.InteropServices;

namespace DraleLio
{
	[ComVisible(true)]
	[Guid("1EE461F6-A473-4004-AC69-EEAA39812CEA")]
	public class ZalviRoUpload : IGnDUpload
	{
		#region IGnDUpload Members

		public void UploadDocument(string strUserID, string strPassword, string strDocNameSrc, string strCollectionDst)
		{
			string strPW = "";
            ZalviRo.Interop.DVAES dvAES = new ZalviRo.Interop.DVAES();
            strPW = dvAES.Decrypt2(strPassword, strUserID);

            DraleLioLogin GData = new DraleLioLogin();
            GData.Login(strUserID, strPW);
            // True lets Upload overwrite an existing same-named spreadsheet or PDF in the
            // destination folder instead of adding another copy.
            GData.Upload(strDocNameSrc, strCollectionDst, true);
            GData.Logout();
		}

		#endregion
	}
}
