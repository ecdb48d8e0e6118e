/*
 * COM-visible interface for uploading a source file to a destination using credentials.
 */
using System.Runtime.InteropServices;

namespace DraleLio
{
	[ComVisible(true)]
	public interface IGnDUpload
	{
		[ComVisible(true)]
        void UploadDocument(string strUserID, string strPassword, string strDocNameSrc, string strDocNameDst);
	}
}
