/*
 * Fills one worksheet of an .xlsx copied from a template by streaming: a SAX reader reads the
 * chosen sheet's part while a writer builds a fresh part, so the sheet's old rows, cells and
 * column settings are replaced by the rows passed in. initialize opens the copy, picks or adds the
 * sheet, creates the replacement part and copies the sheet XML up to the start of its sheet data.
 * PrepareToWrite sets the origin, types and styles; Write, WriteEx and WriteRows then add one row
 * per call; FinishWrite copies the remaining XML; and Close points the sheet at the new part,
 * deletes the old one and saves. Three cell objects are built once and reused for every value
 * written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using DDIXLib;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
	internal	class	SAXExcelTabularDataWriter:ISAXExcelTabularDataWriter, ISAXExcelTabularDataMRowsWriter
		,ICOMSAXExcelTabularDataMRowsWriter, IDisposable
	{

		/// <summary>
		/// Set only when the target and template paths match, ignoring case; Dispose deletes this
		/// file.
		/// </summary>
		string tmpFile=null;

		SpreadsheetDocument myDoc    = null;

		WorkbookPart workbookPart        = null;
		WorksheetPart worksheetPart      = null;

		OpenXmlReader  reader;
		OpenXmlWriter  writer;

		/// <summary>
		/// Relationship id of the sheet's original part; Close finds the Sheet entry by this id and
		/// repoints it to replacementPartId.
		/// </summary>
		string originalSheetId = null;
		string replacementPartId = null;


		/// <summary>
		/// Reusable cell templates: cellInstance3 with dateValue for dates, cellInstance2 with
		/// cellValue2 for numbers, and cellInstance4 with cellValue4 for text. WriteEx changes
		/// their value, reference and style before each write.
		/// </summary>
		Cell         cellInstance = null;
		CellFormula  formulaCell  = null;
		Cell         cellInstance2 = null;
		CellValue    cellValue2   = null;
		Cell         cellInstance4 = null;
		CellValue    cellValue4   = null;
		Cell         cellInstance3 = null;
		CellValue    dateValue    = null;

		/// <summary>
		/// Zero-based offsets of the block; sheet row and column numbers are these plus the
		/// position in the data plus one.
		/// </summary>
		int firstRow=0;
		int firstColumn=0;
		int fieldCount=0;
		DDI_DataTypes[] fieldTypes=null;
		uint[] fieldFormats=null;

		/// <summary>
		/// Number of rows written so far; it sets the next row's number, so rows come out in call
		/// order and never repeat.
		/// </summary>
		int currentRowIndexFromFirstRow=0;
		bool _removeSheet1=false;


		public	SAXExcelTabularDataWriter(string targetFile,string sheetName, string templateXlsxFile)
			: this(targetFile, sheetName, templateXlsxFile, false)
		{
		}

		~SAXExcelTabularDataWriter()
		{
			// Finalizer calls Dispose(false)
			Dispose(false);
		}


		public	SAXExcelTabularDataWriter(string targetFile,string sheetName, string templateXlsxFile
			,	bool removeSheet1)
		{

			initialize( targetFile,  sheetName,  templateXlsxFile, removeSheet1);
		}

		internal SAXExcelTabularDataWriter()
		{
		}
		internal void Init(string targetFile, string sheetName, string templateXlsxFile
			, bool removeSheet1) 
		{
			initialize(targetFile, sheetName, templateXlsxFile, removeSheet1);
		}

		public UInt32 GetOrCreateNumberingFormat(string format)
		{
			return (UInt32)workbookPart.GetOrCreateStyleSheet().GetOrCreateNumberingFormat(format);
		}

		/// <summary>
		/// Must be called before Write, which uses the types and formats stored here. formats is
		/// padded with 0 (no forced style) or cut to the number of types, e.g. 3 types with formats
		/// {5} gives {5,0,0}.
		/// </summary>
		public void PrepareToWrite(int firstRow,int firstColumn, DDI_DataTypes[] types, UInt32[] formats)
		{
			this.firstRow=firstRow;
			this.firstColumn=firstColumn;
			this.fieldCount=types.Length;;
			this.fieldTypes = types;

			resizeFormatsIfRequired(ref formats, this.fieldCount);
			this.fieldFormats=formats;
		}

		public void Write(object[] data)
		{
			WriteEx(data,this.fieldTypes, this.fieldFormats);
		}

		public	static string RemoveControlCharacters(string s)
		{
			System.Text.StringBuilder sb = null;
			int len = s.Length;
			if (len == 0)
			{
				return s;
			}

			int start = 0;
			for (int i = 0; i < len; i++)
			{
				if (s[i] < 0x20 &&
				    s[i] != '\r' && s[i] != '\n' && s[i] != '\t'
				)
				{
					if (sb == null)
						sb = new System.Text.StringBuilder();

					// Copies the run before the dropped character and restarts just past it.
					sb.Append(s.Substring(start, i - start));
					start = i + 1;
				}
			}
			if (sb == null)
			{
				return s;
			}

			sb.Append(s.Substring(start, len - start));

			return sb.ToString();
		}


		/// <summary>
		/// Writes one row with its own types and formats. If data is shorter than types, both
		/// arrays are cut; if it is longer, types is padded with TYP_VARCHAR, which is written as
		/// text, and formats with 0. Only the local references are replaced, so the arrays stored
		/// by PrepareToWrite stay as they were.
		/// </summary>
		public void WriteEx(object[] data,DDI_DataTypes[] types, UInt32[] formats)
		{
			int n = data.Length;

			resizeTypesIfRequired(ref types, n);
			resizeFormatsIfRequired(ref formats, n);

			// Row numbers are one-based: with firstRow 0, the first call writes row 1 and the next
			// writes row 2.
			Row row1             = new Row() { RowIndex = (UInt32)(firstRow + currentRowIndexFromFirstRow + 1),
				Spans = new ListValue<StringValue>() { InnerText = "1:" + n.ToString() },DyDescent = 0.3 };

			writer.WriteStartElement(row1);

			for (int col=0;col < n;col++)
			{
				Cell cell;
				object dta=data[col];


				// A null value writes no cell, so that sheet cell stays empty while later columns
				// keep their positions.
				if (dta == null)
				{
					continue;
				}
					
				switch ( types[col] )
				{
				case	DDI_DataTypes.TYP_DATE:
				case	DDI_DataTypes.TYP_TIME:
				case	DDI_DataTypes.TYP_TIMESTAMP:
					// Dates are stored as OLE Automation serial numbers with an invariant decimal
					// point and no date data type, so they display as dates only through a style
					// passed in formats.
					cell=cellInstance3;
					{
					DateTime? date = null;
					if (dta != null)
						date = (DateTime)Convert.ChangeType(dta, typeof(DateTime));
					if (date.HasValue)
						dateValue.Text = ((DateTime)date).ToOADate().ToString(CultureInfo.InvariantCulture);
					else
						dateValue.Text = null;
				}
					break;

				case	DDI_DataTypes.TYP_SMALLINT:
				case	DDI_DataTypes.TYP_INTEGER:
				case	DDI_DataTypes.TYP_FLOAT:
				case	DDI_DataTypes.TYP_PACK:
				case	DDI_DataTypes.TYP_LONG:

				case	DDI_DataTypes.TYP_NUMERIC:
					// Numbers go through Convert to Double; a value Convert cannot turn into a
					// Double throws here.
					cell=cellInstance2;
					{
						Double? ndta=null;
						if (dta != null)
							ndta = Convert.ChangeType(dta, typeof(Double)) as Double?;

						cellValue2.SetValue(ndta);
						}
					break;
				default:
					// Every other type becomes a string-typed cell, with its text stripped of
					// control characters.
					cell=cellInstance4;
					{
						string value=null;
						if (dta != null)
							value = Convert.ChangeType(dta, typeof(String)) as string;

						cellValue4.Text=RemoveControlCharacters(value);
					}
					break;
				}

				// The shared cell's style is saved here and restored after writing, so a style
				// forced for one column does not carry over to the next value written with the
				// same cell object.
				UInt32Value originaC4_cell_0=cell.StyleIndex;

				UInt32 index=formats[col];
				// A format of 0 keeps the cell template's own style, which these templates don't
				// set.
				if (index!=0) // If a style exists
				{	// Force Using the style
					cell.StyleIndex=formats[col];
				}

				// Example: with firstColumn 1, col 0, firstRow 0 and the third row being written,
				// Helpers.GetExcelColumnName gets 2 and the row part is "3".
				cell.CellReference = Helpers.GetExcelColumnName(firstColumn+col + 1) + (firstRow + this.currentRowIndexFromFirstRow+1).ToString();
				this.writer.WriteElement(cell);

				cell.StyleIndex=originaC4_cell_0;
			}

			this.writer.WriteEndElement();

			// The counter advances only after the row's end tag is written, so an exception inside
			// the row leaves it unchanged.
			currentRowIndexFromFirstRow++;
		}

		public void FinishWrite()
		{
			this.readAndRewrite(false);
		}


		/// <summary>
		/// Works with or without a prior FinishWrite, and finishes the copy first if both streams
		/// are still open. Order matters: the streams are closed, the Sheet entry is repointed from
		/// the old part id to the new one, the old part is deleted, then the optional sheet removal
		/// and recalculation flags run, and finally the package is closed. A second call does
		/// nothing because myDoc is then null.
		/// </summary>
		public void Close()
		{
			if (myDoc != null)
			{
				// if Finishwrite() has never been called 
				// we do it here, as the Close function may be called after an exception anywhere
				// in the writing loop
				if (this.reader!=null && this.writer != null)
					this.FinishWrite();

				// Close the document.
				if (this.reader!=null)
				{
					this.reader.Close();
					this.reader=null;
				}

				if (this.writer!= null)
				{
					// Errors from closing the writer are ignored so that the part swap and the
					// package close still run.
					try
					{
						this.writer.Close();
					}
					catch (Exception)
					{
					}
					this.writer=null;
				}

				if (this.workbookPart!=null)
				{
					// Get the existing sheet, replacement sheet, and existing part IDs.
					(from s in workbookPart.Workbook.Descendants<Sheet> ()
						where	s.Id.Value.Equals(originalSheetId)
						select s
					).First().Id.Value = replacementPartId;

					workbookPart.DeletePart(worksheetPart);

					if (this._removeSheet1)
						this.removeSheet1();

					this.recalcFormulas();
				}


				myDoc.Close();
				myDoc.Dispose();
				myDoc = null;
			}
		}

		/// <summary>
		/// Removes the sheet named "sheet1" together with its part. initialize sets the flag only
		/// when the chosen sheet has another name, so the sheet just filled is not removed here.
		/// </summary>
		void removeSheet1()
		{
			var pickedSheets =
				from data in
					(workbookPart.Workbook.Descendants<Sheet>())
				where data.Name.ToString().ToLower() == "sheet1"
				select data;

			Sheet s=this.workbookPart.GetSheetFromSheetName("sheet1");

			if (s!=null)
			{
				string id=s.Id;
				var p=this.workbookPart.GetWorkSheetPartFromSheetId(id);

				this.workbookPart.DeletePart(p);
				this.workbookPart.Workbook.Sheets.RemoveChild(s);
			}

		}

		/// <summary>
		/// Asks the spreadsheet application to recalculate every formula when the file is opened,
		/// because cell values were written without updating cached formula results.
		/// </summary>
		void recalcFormulas()
		{
			// A calculation properties element is added if the workbook has none.
			if (workbookPart.Workbook.CalculationProperties == null)
				workbookPart.Workbook.CalculationProperties = new CalculationProperties();
			workbookPart.Workbook.CalculationProperties.ForceFullCalculation = true;
			workbookPart.Workbook.CalculationProperties.FullCalculationOnLoad = true;
		}

		/// <summary>
		/// Returns the Sheet entries of the given document, or of the open one; returns null when
		/// neither exists.
		/// </summary>
		List<Sheet>  GetExistingSheets(SpreadsheetDocument spreadsheetDoc=null)
		{
			if (spreadsheetDoc==null)
				spreadsheetDoc=this.myDoc;

			if (spreadsheetDoc == null) return null;

			List<Sheet> sheets = spreadsheetDoc.WorkbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().Select(
				s =>	{
					return s;
				}
			).ToList();

			return sheets;
		}

		/// <summary>
		/// targetFile and templateXlsxFile must not be null, since both are lowercased. When they
		/// name the same file, the file is not copied onto itself: a temporary copy is made for
		/// Dispose to delete, and the target is opened as it is. Otherwise the template overwrites
		/// the target, and the target's attributes are reset to Normal, which clears read-only.
		/// </summary>
		void initialize(string targetFile,string sheetName, string templateXlsxFile, bool removeSheet1)
		{
			if (targetFile.ToLower() == templateXlsxFile.ToLower())
			{
				this.tmpFile=Path.GetTempFileName();
				File.Copy(templateXlsxFile, this.tmpFile, overwrite: true);

				templateXlsxFile= this.tmpFile;
			}
			else
			{
				File.Copy(templateXlsxFile, targetFile,overwrite: true);
				File.SetAttributes(targetFile, FileAttributes.Normal);

				// Sheet1 removal is only requested when another sheet is the target, and never in
				// the same-file case.
				if (removeSheet1 && sheetName != null)
				{
					if (sheetName.ToLower() != "sheet1")
					{
						_removeSheet1=true;
					}
				}
			}

			{
				myDoc= SpreadsheetDocument.Open(targetFile,  true);

				SetCompany();

				var sheets=GetExistingSheets(myDoc);

				workbookPart = myDoc.WorkbookPart;
			}

			{
				// Without a sheet name, the first worksheet part in the workbook's part list is
				// used; sheet names are not consulted.
				if (sheetName==null)
				{
					worksheetPart = myDoc.WorkbookPart.WorksheetParts.First();
				}
				else
				{
					// Names are compared through ToLower, so "Data" matches "DATA"; a name that is
					// not found adds a new sheet.
					Sheet sheet = (from data in  (myDoc.WorkbookPart.Workbook.Descendants<Sheet>())
						where data.Name.ToString().ToLower() == sheetName.ToLower()
						select data
					).FirstOrDefault();

					if (sheet == null)
					{
						// Add a new sheet
						sheet=this.addSheet(sheetName);

					}

					if (sheet!=null)
					{
						string id=sheet.Id;
						worksheetPart=this.workbookPart.GetPartById(id) as WorksheetPart;
					}
				}
				
				originalSheetId = this.workbookPart.GetIdOfPart(worksheetPart);
			}

			// Get the part ID for the new replacement part.

			{
				// The writer fills a new, empty part while the reader streams the original one;
				// the two stay separate until Close swaps them.
				var wsp=this.workbookPart.AddNewPart<WorksheetPart>();

				replacementPartId = this.workbookPart.GetIdOfPart(wsp);

				reader = OpenXmlReader.Create(this.worksheetPart);

				writer = OpenXmlWriter.Create(wsp);
			}

			{
				Row row             = new Row();

				cellInstance = new Cell();
	
				formulaCell  = new CellFormula();
				formulaCell.CalculateCell=true;
				formulaCell.Text      = "1+2";

				cellInstance.Append(formulaCell);
			}

			{
				cellInstance2 = new Cell();
				cellValue2 = new CellValue();

				cellValue2.Text      = "123.34";
				cellInstance2.Append(cellValue2);
			}
			
			{
				// The string data type is fixed here, so every text value is written as a
				// string-typed cell.
				cellInstance4 = new Cell() { DataType=CellValues.String };
				cellValue4 = new CellValue();

				cellValue4.Text      = "obberex";
				cellInstance4.Append(cellValue4);
			}


			{
				const int	addcell=0;
				const	bool	useNumberingExisting=false;

				cellInstance3 = new Cell();
				if (useNumberingExisting)
					cellInstance3.DataType = CellValues.Date;

				dateValue=new CellValue(DateTime.Now.ToOADate().ToString());

				if (addcell!=0)
					cellInstance3.StyleIndex=1;

				cellInstance3.Append(dateValue);
			}

			// Leaves the writer inside an open sheetData element, ready for rows.
			readAndRewrite(true);
		}

		/// <summary>
		/// Adds a fixed company name to the extended file properties, but only when that part
		/// exists and has no Company element; an existing value is kept.
		/// </summary>
		void SetCompany()
		{
			var doc = this.myDoc.ExtendedFilePropertiesPart;

			if (doc != null)
			{
				var props = doc.Properties;

				var company = props.GetFirstChild<global::DocumentFormat.OpenXml.ExtendedProperties.Company>();
				if (company!=null)
					return;

				company=new global::DocumentFormat.OpenXml.ExtendedProperties.Company();
				props.AppendChild(company);
				company.Text="ZalviRo";
				doc.Properties.Save();
			}
		}

		/// <summary>
		/// A null array becomes a new array of length count filled with defaultValue. A different
		/// length is resized, keeping the leading entries (truncating when count is smaller) and
		/// filling new slots with defaultValue. An equal length returns the same array untouched.
		/// Example: {A,B} resized to 4 with X gives {A,B,X,X}.
		/// </summary>
		static void resizeArrayIfRequired<T>(ref T[] a, int count, T defaultValue)
		{
			int oldDim=0;
			if (a == null)
			{
				a=new T[count];
				oldDim=0;
			}
			else
			{
				oldDim=a.Length;
				if (oldDim == count)
					return;

				Array.Resize(ref a, count);
			}

			for (int i=oldDim;i < count;i++)
			{
				a[i]= defaultValue;
			}
		}


		static void resizeFormatsIfRequired(ref UInt32[] formats, int count)
		{
			resizeArrayIfRequired(ref formats, count, 0u);
		}

		static void resizeTypesIfRequired(ref DDI_DataTypes[] types, int count)
		{
			resizeArrayIfRequired(ref types, count, DDI_DataTypes.TYP_VARCHAR);
		}


		/// <summary>
		/// With true, copies everything up to and including the SheetData start tag and then stops,
		/// so rows can follow. With false, copies the rest. Row, Cell, CellValue, Column and
		/// Columns elements from the source are always dropped, so the old data and column settings
		/// are not kept. Everything inside the source rows, such as formulas, is dropped as well.
		/// </summary>
		void readAndRewrite(bool findFirstSheetData)
		{
			// True between a Row start and its end, so every element inside a source row is
			// skipped, whatever its type.
			bool insideRow=false;
			while (reader.Read())
			{
				if (reader.ElementType == typeof(SheetData))
				{
					if (!reader.IsEndElement)
					{
						// Only the opening SheetData tag is replaced with a new one, and the loop
						// stops, so the reader stays just inside the source sheet data for the
						// later call.
						if (findFirstSheetData)
						{
							// Create a new instance of the child element.
							var sd= new SheetData();
							this.writer.WriteStartElement(sd);
							break;
						}
					}
					else if (!findFirstSheetData)
					{
						writer.WriteEndElement();
					}
				}
				else
				{

					if (reader.ElementType == typeof(Row))
					{
						insideRow = reader.IsStartElement;
						continue;
					}

					if (insideRow)
					{
						continue;
					}

					if (reader.ElementType == typeof(Cell))
					{
						continue;
					}

					if (reader.ElementType == typeof(CellValue))
					{
						continue;
					}

					if (reader.ElementType == typeof(Column))
					{
						continue;
					}

					if (reader.ElementType == typeof(Columns))
					{
						continue;
					}

					// All other elements are written back.
					if (reader.IsStartElement)
					{
						writer.WriteStartElement(reader);
						string text = reader.GetText();
						if (!string.IsNullOrEmpty(text))
							writer.WriteString(text);
					}
					else if (reader.IsEndElement)
					{
						writer.WriteEndElement();
					}
				}
			}
		}

		/// <summary>
		/// Finds the lowest unused sheetId starting from 1, and the lowest unused "rId" number
		/// among the workbook's parts. Example: sheetIds 1, 2 and 4 give 3, and rId1 and rId2 give
		/// rId3.
		/// </summary>
		UInt32 getAvailableSheetIds(out string rid)
		{
			UInt32 avId=1;
			int id=1;

			HashSet<UInt32> ids = new HashSet<UInt32>();
			HashSet<string> rids = new HashSet<string>();

			foreach (Sheet sheet in workbookPart.Workbook.Descendants<Sheet>())
			{
				ids.Add(sheet.SheetId);
			}

			foreach (var part in workbookPart.Parts)
			{
				rids.Add(part.RelationshipId);
			}

			for (; ids.Contains(avId);avId++)
			{
			}

			for (; rids.Contains("rId" + id.ToString());id++)
			{
			}


			rid = "rId" + id.ToString();
				
			return avId;
		}

		Sheet addSheet(string sheetName)
		{
			string rid;
			var sheetId = getAvailableSheetIds(out rid);

			var rv=addSheet( sheetName,sheetId, rid);


			return rv;
		}

		/// <summary>
		/// Adds a worksheet part under the given relationship id, fills it with minimal content,
		/// and registers it in the workbook's sheet list. The content needs a SheetData element,
		/// because readAndRewrite(true) reads until one starts.
		/// </summary>
		Sheet addSheet(string sheetName,UInt32 sheetId, string id)
		{
			// Add a new worksheet part to the workbook.
			var	parts = workbookPart.Parts;

			WorksheetPart worksheetPart3 = workbookPart.AddNewPart<WorksheetPart>(id);

			generateWorksheetPart3Content(worksheetPart3);

			Sheet sheet3 = new Sheet() { Name = sheetName, SheetId = sheetId, Id = id };

			workbookPart.Workbook.Sheets.Append(sheet3);

			worksheetPart3.Worksheet.Save();

			return sheet3;

		}
		/// <summary>
		/// Builds a minimal worksheet: an A1 dimension, one selected view, a default row height,
		/// empty sheet data and standard margins. The x14ac namespace is declared and marked
		/// ignorable because of the DyDescent attribute.
		/// </summary>
		private void generateWorksheetPart3Content(WorksheetPart worksheetPart3)
		{
			Worksheet worksheet3 = new Worksheet() { MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "x14ac" } };
			worksheet3.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			worksheet3.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
			worksheet3.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");
			SheetDimension sheetDimension3 = new SheetDimension() { Reference = "A1" };

			SheetViews sheetViews3 = new SheetViews();

			SheetView sheetView3 = new SheetView() { TabSelected = true, WorkbookViewId = (UInt32Value)0U };

			sheetViews3.Append(sheetView3);
			SheetFormatProperties sheetFormatProperties3 = new SheetFormatProperties() { DefaultRowHeight = 14.399999999999999, DyDescent = 0.3 };

			SheetData sheetData3 = new SheetData();

			PageMargins pageMargins3 = new PageMargins() { Left = 0.7, Right = 0.7, Top = 0.75, Bottom = 0.75, Header = 0.3, Footer = 0.3 };

			worksheet3.Append(sheetDimension3);
			worksheet3.Append(sheetViews3);
			worksheet3.Append(sheetFormatProperties3);
			worksheet3.Append(sheetData3);
			worksheet3.Append(pageMargins3);

			worksheetPart3.Worksheet = worksheet3;
		}

		#region	IDisposable Support

		public void Dispose()
		{
			// Dispose of unmanaged resources.
			Dispose(true);
		}
		/// <summary>
		/// Runs Close and swallows any error, then deletes a temporary copy if one was made,
		/// ignoring delete failures; later calls do nothing more.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (myDoc != null)
			{
				try
				{
					Close();
				}
				catch (Exception )
				{
				}
				myDoc = null;
			}

			if (this.tmpFile != null)
			{
				try
				{
					File.Delete(this.tmpFile);
				}
				catch (Exception)
				{
				}
				this.tmpFile = null;
			}
		}
		#endregion

		/// <summary>
		/// Writes each list entry as one row, in order, using Write and the types set by
		/// PrepareToWrite.
		/// </summary>
		public void WriteRows(IList<object[]> data)
		{
			foreach (var l in data)
			{
				this.Write(l);
			}
		}

		/// <summary>
		/// Every element must be an object[]; the foreach cast throws InvalidCastException
		/// otherwise.
		/// </summary>
		public void WriteRows(object[] data)
		{
			foreach (object[] l in data)
			{
				this.Write(l);
			}
		}


		static int tab;

	}
}
