/*
 * Renames the worksheet parts of an xlsx package to sheet1.xml, sheet2.xml and onward, in the
 * order their PartName entries appear in [Content_Types].xml, and renumbers the sheetId attributes
 * in workbook.xml from 1. It plugs into the base pipeline through OnBeforeNormalize, which the
 * base raises once for each unpacked file; the handler routes each file by its name and folder.
 * ManageContentTypes builds MapForRenaming, and the sheet, sheet .rels and workbook.xml.rels
 * handlers read that map, so [Content_Types].xml has to be handled before them. Handlers report a
 * renamed file by setting SourceFilePath and TargetFilePath on the event args, and the base reads
 * both back before writing the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Zalviro.IO.Compression;
using System.Xml;


using ZalviRo.Core.IO;
using ZalviRo.Core.Strings;



namespace ZalviRo.Microsoft.DocumentFormat.OpenXml.ExcelXLSXNormalization
{
    /// <summary>
    /// Holds the state for one run. MapForRenaming maps an old worksheet file name to its new one,
    /// for example "sheet7.xml" to "sheet1.xml", and stays null until ManageContentTypes assigns
    /// it.
    /// </summary>
    class ExcelNormalizerData
    {
        public Dictionary<string, string> MapForRenaming { get; set; }
    }

    [ComVisible(true)]
    [Guid("42BFEE4E-A343-4FC1-86A7-8563F206DFB4")]
    public class ExcelXLSXNormalizer : ExcelXLSXNormalizerBase, IExcelXLSXNormalizer
    {
        /// <summary>
        /// Replaced at the start of every call, so a map built for an earlier workbook is never
        /// reused.
        /// </summary>
        ExcelNormalizerData _excelNormalizerData;

        /// <summary>
        /// Both temp folders are passed as null, so the static pipeline creates its own folders for
        /// the run.
        /// </summary>
        public void NormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath = null)
        {
            _excelNormalizerData = new ExcelNormalizerData();

            NormalizeXLSX(xlsxFilePath, targetXlsxFilePath, null, null);
        }
        public override void NormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath, TempDirectory inputDir, TempDirectory outputDir)
        {
            try
            {
                // The handlers are attached only for this call and detached in finally, even after
                // an exception, so repeated calls on one instance never add the same handler
                // twice.
                OnBeforeNormalize += Normalizer_OnBeforeNormalize;
                OnAfterNormalize += Normalizer_OnAfterNormalize;
                _excelNormalizerData = new ExcelNormalizerData();
                StaticNormalizeXLSX(xlsxFilePath, targetXlsxFilePath, this, inputDir, outputDir);
            }
            finally
            {
                OnBeforeNormalize -= Normalizer_OnBeforeNormalize;
                OnAfterNormalize -= Normalizer_OnAfterNormalize;

            }

        }

        void Normalizer_OnAfterNormalize(object sender, ExcelXLSXNormalizerEventsArgs e)
        {

        }

        void Normalizer_OnBeforeNormalize(object sender, ExcelXLSXNormalizerEventsArgs e)
        {
            // The package-level events raised before and after zipping set no SourceFilePath, so
            // only the per-file events reach the routing below.
            if (e.SourceFilePath != null)
            {
                Console.WriteLine(e.SourceFilePath);

                string sourceFileName = Path.GetFileName(e.SourceFilePath);
                string sourceDirectory = Path.GetDirectoryName(e.SourceFilePath);

                // The tests use backslashes and therefore match Windows-style paths. A sheet's
                // _rels folder ends with "\xl\worksheets\_rels", not "\xl\worksheets", so .rels
                // files skip this branch and reach the next one.
                if (sourceDirectory.EndsWith(@"\xl\worksheets"))
                {
                    RenameSheet(e, sourceFileName, sourceDirectory);
                }
                else if (sourceDirectory.EndsWith(@"\xl\worksheets\_rels") && sourceFileName.EndsWith(".rels"))
                {
                    RenameSheetRelationships(e, sourceFileName, sourceDirectory);
                }
                else if (sourceFileName == "workbook.xml.rels" && sourceDirectory.EndsWith(@"\xl\_rels"))
                {
                    ManageWorkbookRelationships(e);
                }
                else if (sourceFileName == "[Content_Types].xml" && sourceDirectory == e.RootSourceDirectory)
                {
                    ManageContentTypes(e);
                }
                else if (sourceFileName == "app.xml")
                {

                }
                else if (sourceFileName == "workbook.xml")
                {
                    ManageWorkbook(e);
                }
            }
        }

        /// <summary>
        /// Points each worksheet relationship Target at the renamed file. The folder part is kept
        /// exactly as written, and the relationship Id is left unchanged. Targets whose file name
        /// is not in the map stay as they are.
        /// </summary>
        void ManageWorkbookRelationships(ExcelXLSXNormalizerEventsArgs e)
        {
            XmlDocument doc = LoadXml(e.SourceFilePath);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns", @"http://schemas.openxmlformats.org/package/2006/relationships");

            foreach (XmlNode node in doc.SelectNodes("//ns:Relationship[@Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet']", nsmgr))
            {
                XmlAttribute attribute = node.Attributes["Target"];
                string ring = attribute.InnerText;
                string fileName = Path.GetFileName(ring);
                string newFileName;

                // Requires MapForRenaming to have been filled by ManageContentTypes earlier in the
                // same run.
                if (_excelNormalizerData.MapForRenaming.TryGetValue(fileName, out newFileName))
                {
                    // Example: for "worksheets/sheet7.xml" (21 chars) the file name is 10 chars
                    // long, so the first 11 chars, "worksheets/", are kept and "sheet1.xml" is
                    // appended to them.
                    attribute.InnerText = ring.SmartSubString(0, ring.Length - fileName.Length) + newFileName;
                }
            }

            // Saved over the unpacked file, which the base then streams into the output folder.
            doc.Save(e.SourceFilePath);
        }

        /// <summary>
        /// Renames the unpacked file in place and changes the target path to match, so the repacked
        /// part name agrees with the rewritten content types and relationships. The unpacked file
        /// takes the new name with a "~" in front, as a sheet not yet renamed may still hold that name.
        /// </summary>
        void RenameSheet(ExcelXLSXNormalizerEventsArgs e, string sourceFileName, string sourceDirectory)
        {
            // Requires MapForRenaming to be filled already. A file in the worksheets folder that
            // has no entry in the map keeps its name.
            string targetFileName;
            if (_excelNormalizerData.MapForRenaming.TryGetValue(sourceFileName, out targetFileName))
            {
                string newFilePath = Path.Combine(sourceDirectory, "~" + targetFileName);
                File.Move(e.SourceFilePath, newFilePath);

                e.SourceFilePath = newFilePath;
                // Only the file name of the target changes; its folder stays the same as the base
                // computed it.
                e.TargetFilePath = Path.Combine(Path.GetDirectoryName(e.TargetFilePath), targetFileName);
            }
        }

        /// <summary>
        /// Renames a worksheet relationship part so it follows its renamed worksheet, e.g.
        /// "sheet7.xml.rels" -&gt; "sheet2.xml.rels"; the unpacked file takes "~" in front, as RenameSheet.
        /// </summary>
        void RenameSheetRelationships(ExcelXLSXNormalizerEventsArgs e, string sourceFileName, string sourceDirectory)
        {
            // The branch condition guarantees the ".rels" suffix, so removing its 5 chars yields
            // the worksheet file name that the map uses as its key.
            string sheetFileName = sourceFileName.Substring(0, sourceFileName.Length - ".rels".Length);
            string targetFileName;
            if (_excelNormalizerData.MapForRenaming.TryGetValue(sheetFileName, out targetFileName))
            {
                string newFileName = targetFileName + ".rels";
                string newFilePath = Path.Combine(sourceDirectory, "~" + newFileName);
                File.Move(e.SourceFilePath, newFilePath);

                e.SourceFilePath = newFilePath;
                e.TargetFilePath = Path.Combine(Path.GetDirectoryName(e.TargetFilePath), newFileName);
            }
        }

        /// <summary>
        /// Loads the whole file into a DOM; each handler edits that DOM and saves it back over the
        /// same path.
        /// </summary>
        XmlDocument LoadXml(string xmlFile)
        {
            XmlDocument doc = new XmlDocument();

            doc.Load(xmlFile);

            return doc;
        }
        /// <summary>
        /// Overwrites every sheetId in document order with 1, 2, 3 and so on; for example, ids 5,
        /// 2, 9 become 1, 2, 3. Sheet names and relationship ids are not touched.
        /// </summary>
        void ManageWorkbook(ExcelXLSXNormalizerEventsArgs e)
        {
            XmlDocument doc = LoadXml(e.SourceFilePath);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns", @"http://schemas.openxmlformats.org/spreadsheetml/2006/main");

            var sheetIds = doc.SelectNodes(@"/ns:workbook/ns:sheets/ns:sheet/@sheetId", nsmgr)
                .Cast<XmlNode>()
                .Select(data => data)
                .ToList();

            int sheetCounter = 1;
            foreach (XmlNode data in sheetIds)
            {
                int sheetIndex = sheetCounter++;
                data.InnerText = string.Format("{0}", sheetIndex);
            }

            doc.Save(e.SourceFilePath);
        }
        void ManageContentTypes(ExcelXLSXNormalizerEventsArgs e)
        {
            XmlDocument doc = LoadXml(e.SourceFilePath);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns", @"http://schemas.openxmlformats.org/package/2006/content-types");

            // In a content types part the PartName attribute belongs to Override entries, while
            // Default entries carry Extension, so only the overrides are selected.
            var partNames = doc.SelectNodes(@"/ns:Types/*/@PartName", nsmgr)
                .Cast<XmlNode>()
                .Select(data => data)
                .ToList();

            int sheetCounter = 1;
            // A new map is built each time a content types file is processed, and it replaces any
            // previous one.
            _excelNormalizerData.MapForRenaming = new Dictionary<string, string>();

            foreach (XmlNode partName in partNames)
            {
                // On Windows, Path.GetDirectoryName turns "/xl/worksheets/sheet7.xml" into
                // "\xl\worksheets", which is the form this EndsWith test expects.
                if (Path.GetDirectoryName(partName.InnerText).EndsWith(@"\xl\worksheets"))
                {
                    string old = partName.InnerText;

                    string dir = Path.GetDirectoryName(partName.InnerText);
                    string oldFile = Path.GetFileName(partName.InnerText);
                    string newFile = "sheet" + sheetCounter++ + ".xml";

                    // Example: dir "\xl\worksheets" and "sheet1.xml" combine to
                    // "\xl\worksheets\sheet1.xml", and Replace turns that back into
                    // "/xl/worksheets/sheet1.xml".
                    partName.InnerText = Path.Combine(dir, newFile).Replace("\\", "/");

                    // The key is the bare file name, so the other handlers look up entries by file
                    // name alone, never by folder.
                    _excelNormalizerData.MapForRenaming[oldFile] = newFile;
                }
            }

            doc.Save(e.SourceFilePath);
        }
    }
}
