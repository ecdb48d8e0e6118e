/*
 * Builds writers for COM clients. CreateNew creates a SAXExcelTabularDataWriter that copies the
 * template into the target and can wrap it for multi-row writes. CreateMRowsWriter wraps an
 * existing writer in either the multithreaded or the plain rows wrapper, chosen by flag. Both
 * methods force a garbage collection first unless their DisableAutomaticGCCollect flag is set.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
	//-------------------------------------------------------------------------------------------------
	// Exposed API
	//-------------------------------------------------------------------------------------------------

	/// <summary>
	/// SAXExcelTabularDataWriterProvider.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("3407C194-1D5E-4f56-A473-28EC9F99CEC7")]
	public	class SAXExcelTabularDataWriterProvider:ISAXExcelTabularDataWriterProvider
	{
		public ISAXExcelTabularDataWriter CreateNew(string targetFile,string sheetName, string templateXlsxFile
			, CreateWriterFlags flags)
		{
			ISAXExcelTabularDataWriter v=null;

			if ((flags & CreateWriterFlags.DisableAutomaticGCCollect)==0)
				System.GC.Collect();

			// Sheet1 removal is requested unless the KeepSheet1 flag is set.
			v= new SAXExcelTabularDataWriter(targetFile, sheetName, templateXlsxFile, ((flags & CreateWriterFlags.KeepSheet1)==0));

			if ((flags & CreateWriterFlags.MRowsWriterWrapper)!=0)
				v = this.CreateMRowsWriter(v, CreateMRowsWriterFlags.Zero);
			

			return v;
		}


		public ISAXExcelTabularDataWriter CreateMRowsWriter(ISAXExcelTabularDataWriter I, CreateMRowsWriterFlags flags) 
		{
			if ((flags & CreateMRowsWriterFlags.DisableAutomaticGCCollect)==0)
				System.GC.Collect();

			ISAXExcelTabularDataWriter v=null;

			if ((flags & CreateMRowsWriterFlags.MultiThreadedWrapper)!=0)
				v = new SAXExcelTabularDataMRowsMTWriterWrapper(I);
			else
				v = new SAXExcelTabularDataMRowsWriterWrapper(I);

			return v ;

		}


	}
}
