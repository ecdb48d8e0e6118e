/*
 * Unzips an xlsx into a temp folder, raises events around each unpacked file, and writes every
 * file into a second temp folder; that folder is then zipped into the target. Files ending in .xml
 * or .rels are streamed through FastRemoveXPrefix, which writes elements and attributes of the
 * SpreadsheetML main namespace without a prefix. Other files are copied byte for byte. A handler
 * may change a file's source and target paths in OnBeforeNormalize, and the loop reads them back.
 * RemoveXPrefix does a similar rewrite on a DOM for the namespace bound to "x", and Prettifier
 * re-indents every file under a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using ZalviRo.Core.IO;
using ZalviRo.Core.Strings;
using Zalviro.IO.Compression;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml.ExcelXLSXNormalization
{
    /// <summary>
    /// The signature shared by every event on the normalizer; sender is the normalizer instance
    /// that raised the event.
    /// </summary>
    public delegate void NormalizeEventDelegate(object sender, ExcelXLSXNormalizerEventsArgs e);
    public class ExcelXLSXNormalizerBase
    {
        /// <summary>
        /// The namespace the DOM assigns to xmlns declarations, used to find xmlns:x attributes.
        /// </summary>
        const string XmlnsNs = "http://www.w3.org/2000/xmlns/";
        /// <summary>
        /// SpreadsheetML main namespace; FastRemoveXPrefix strips the prefix of any node in it,
        /// whatever that prefix is named.
        /// </summary>
        const string XNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// Raised once, with only the package paths, before unzipping.
        /// </summary>
        public event NormalizeEventDelegate OnNormalizeStart;
        /// <summary>
        /// Raised for each unpacked file before it is written, with all six args properties filled,
        /// and raised once more, with only the package paths, before zipping. SourceFilePath and
        /// TargetFilePath are read back only after the per-file raise.
        /// </summary>
        public event NormalizeEventDelegate OnBeforeNormalize;
        /// <summary>
        /// Raised for each file after it has been written, and once more after zipping; changes a
        /// handler makes to the args here are not read back.
        /// </summary>
        public event NormalizeEventDelegate OnAfterNormalize;
        public event NormalizeEventDelegate OnBeforeSaveTargetXLSX;
        public event NormalizeEventDelegate AfterBeforeSaveTargetXLSX;
        public event NormalizeEventDelegate OnNormalizeEnd;


        /// <summary>
        /// Runs the static pipeline with this instance's handlers; ExcelXLSXNormalizer overrides it
        /// to attach its own handlers first.
        /// </summary>
        public virtual void NormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath = null, TempDirectory inputDir = null, TempDirectory outputDir = null)
        {
            StaticNormalizeXLSX(xlsxFilePath, targetXlsxFilePath, this, inputDir, outputDir);
        }

        /// <summary>
        /// Creates both temp folders and passes them to the full overload, which disposes them at
        /// the end; each using here disposes them again on exit.
        /// </summary>
        public static void StaticNormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath = null, ExcelXLSXNormalizerBase me = null)
        {

            using (TempDirectory inputDir = new TempDirectory())
            using (TempDirectory outputDir = new TempDirectory())
            {
                StaticNormalizeXLSX(xlsxFilePath, targetXlsxFilePath, me, inputDir, outputDir);
            };
        }


        /// <summary>
        /// A null me runs the plain rewrite with no event handlers. A null target means the source
        /// workbook is overwritten in place.
        /// </summary>
        public static void StaticNormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath = null, ExcelXLSXNormalizerBase me = null, TempDirectory inputDir = null, TempDirectory outputDir = null)
        {

            // Folders supplied by the caller, including those from the three-argument overload,
            // get DontDeleteAtDispose before the using block below disposes them; folders created
            // here because null was passed do not.
            if (inputDir != null) inputDir.DontDeleteAtDispose = true;
            if (outputDir != null) outputDir.DontDeleteAtDispose = true;

            if (me == null)
                me = new ExcelXLSXNormalizerBase();
            // With no target, the source workbook is overwritten. The whole source has already
            // been unzipped into inputDir before the archive is written at the end.
            if (targetXlsxFilePath == null)
                targetXlsxFilePath = xlsxFilePath;

            if (inputDir == null)
                inputDir = new TempDirectory();
            if (outputDir == null)
                outputDir = new TempDirectory();


            if (me.OnNormalizeStart != null)
                me.OnNormalizeStart(me, new ExcelXLSXNormalizerEventsArgs()
                {
                    SourceXLSXFile = xlsxFilePath,
                    TargetXLSXFile = targetXlsxFilePath
                });



            // Both folders are disposed at the end of this block, whether they were created here
            // or passed in.
            using (inputDir)
            using (outputDir)
            {
                // Every file of the unpacked package, not only XML, passes through the handlers.
                // Only .xml and .rels parts go through the XmlReader below; other parts are copied as they are.
                ZipArchiveX.StaticUnzipArchive(xlsxFilePath, inputDir.TempDirectoryPath, true, false);

                // GetFiles returns its array before the loop starts, so files a handler moves or
                // renames inside inputDir are not visited a second time.
                foreach (string path in Directory.GetFiles(inputDir.TempDirectoryPath, "*.*", SearchOption.AllDirectories))
                {
                    string workPath = path;

                    string sourceDir = Path.GetDirectoryName(workPath);
                    // Example: with the temp path "C:\t\in" and a file in "C:\t\in\xl\worksheets",
                    // the start index skips the path and its separator, leaving "xl\worksheets".
                    string relativeDir = sourceDir.SmartSubString(inputDir.TempDirectoryPath.Length + 1);
                    string targetDir = Path.Combine(outputDir.TempDirectoryPath, relativeDir);

                    Directory.CreateDirectory(targetDir);

                    string fileName = Path.GetFileName(workPath);
                    string file = Path.Combine(targetDir, fileName);



                    if (me.OnBeforeNormalize != null)
                    {
                        // RootSourceDirectory is the file's own folder, and RootTargetDirectory is
                        // that folder relative to the package root, not a path under outputDir.
                        ExcelXLSXNormalizerEventsArgs args = new ExcelXLSXNormalizerEventsArgs()
                        {
                            SourceXLSXFile = xlsxFilePath,
                            TargetXLSXFile = targetXlsxFilePath,
                            RootSourceDirectory = sourceDir,
                            RootTargetDirectory = relativeDir,
                            SourceFilePath = workPath,
                            TargetFilePath = file
                        };

                        me.OnBeforeNormalize(me, args);

                        // The args are a class instance, so any path a handler assigned is visible
                        // here and decides which file is read and where it is written.
                        workPath = args.SourceFilePath;
                        file = args.TargetFilePath;
                    }

                    // The extension is taken after the handlers have run and compared
                    // case-insensitively, so a renamed "~sheet1.xml" still counts as XML.
                    string ext = Path.GetExtension(workPath);
                    if (string.Equals(ext, ".xml", StringComparison.OrdinalIgnoreCase) || string.Equals(ext, ".rels", StringComparison.OrdinalIgnoreCase))
                        FastRemoveXPrefix(workPath, file);
                    else
                        File.Copy(workPath, file, true);

                    if (me.OnAfterNormalize != null)
                        me.OnAfterNormalize(me, new ExcelXLSXNormalizerEventsArgs()
                        {
                            SourceXLSXFile = xlsxFilePath,
                            TargetXLSXFile = targetXlsxFilePath,
                            RootSourceDirectory = sourceDir,
                            RootTargetDirectory = relativeDir,
                            SourceFilePath = workPath,
                            TargetFilePath = file
                        });
                }

                // Package-level raise with no SourceFilePath; it comes after every file has been
                // written into outputDir and before the archive is built.
                if (me.OnBeforeNormalize != null)
                    me.OnBeforeNormalize(me, new ExcelXLSXNormalizerEventsArgs()
                    {
                        SourceXLSXFile = xlsxFilePath,
                        TargetXLSXFile = targetXlsxFilePath
                    });

                ZipArchiveX.StaticCreateFromDirectory(targetXlsxFilePath, outputDir.TempDirectoryPath, true);

                if (me.OnAfterNormalize != null)
                    me.OnAfterNormalize(me, new ExcelXLSXNormalizerEventsArgs()
                    {
                        SourceXLSXFile = xlsxFilePath,
                        TargetXLSXFile = targetXlsxFilePath
                    });
            }

        }


        /// <summary>
        /// Copies one XML part node by node without building a DOM. Elements and attributes in
        /// XNamespace are written without a prefix, for example &lt;x:row&gt; becomes &lt;row&gt;,
        /// and xmlns:x declarations are dropped. Every other node is passed through unchanged.
        /// </summary>
        static void FastRemoveXPrefix(string inputPath, string outputPath)
        {
            // Comments and whitespace nodes are kept so that the matching cases below can copy
            // them.
            using (XmlReader reader = XmlReader.Create(inputPath, new XmlReaderSettings()
            {
                IgnoreComments = false,
                IgnoreWhitespace = false
            }))
            using (XmlWriter writer = XmlWriter.Create(outputPath, new XmlWriterSettings()
            {
                Indent = false,
                Encoding = new UTF8Encoding(false), // אין BOM
                OmitXmlDeclaration = false          // שמירת <?xml ...?>
            }))
            {
                try
                {
                    // True until the first element, the root, has been written.
                    bool first = true;

                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                string ns = reader.NamespaceURI;
                                string local = reader.LocalName;
                                // Read while the reader is still on the element, before it moves
                                // onto the attributes.
                                bool isEmpty = reader.IsEmptyElement;

                                if (ns == XNamespace)
                                {
                                    writer.WriteStartElement(local, ns);        // בלי קידומת -> ב-root יהיה xmlns חדש
                                }
                                else
                                {
                                    // Elements outside the main namespace keep their prefix and
                                    // namespace exactly as they appear in the source.
                                    writer.WriteStartElement(reader.Prefix, local, ns);
                                }

                                // העתקת attributes
                                if (reader.HasAttributes)
                                {
                                    reader.MoveToFirstAttribute();
                                    // In a do-while loop, continue jumps to the while condition,
                                    // so a skipped attribute still moves the reader to the next
                                    // one.
                                    do
                                    {
                                        // דלג על xmlns:x ישן
                                        if (reader.Prefix == "xmlns" && reader.LocalName == "x")
                                            continue;

                                        // Unqualified attributes have an empty namespace, so they
                                        // go to the else branch and are written unchanged.
                                        if (reader.NamespaceURI == XNamespace)
                                        {
                                            // בלי קידומת → ישמר כ-attribute רגיל
                                            writer.WriteAttributeString(reader.LocalName, reader.Value);
                                        }
                                        else
                                        {
                                            // This branch also copies namespace declarations such
                                            // as xmlns:r and any existing default xmlns
                                            // declaration.
                                            writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                        }
                                    } while (reader.MoveToNextAttribute());
                                    // Returns the reader to the element so that GetAttribute below
                                    // reads the element's attributes.
                                    reader.MoveToElement();
                                }

                                // אם זה root – הוסף xmlns חדש (default)
                                if (first)
                                {
                                    // Only for the root: when the source root has no default
                                    // declaration, for example <x:worksheet xmlns:x=...>, one is
                                    // added for the main namespace.
                                    if (ns == XNamespace && string.IsNullOrEmpty(reader.GetAttribute("xmlns")))
                                    {
                                        writer.WriteAttributeString("xmlns", XNamespace);
                                    }
                                    first = false;
                                }

                                // The reader yields no EndElement node for a self-closing element
                                // such as <c/>, so it is closed here and stays self-closing.
                                if (isEmpty)
                                {
                                    writer.WriteEndElement();
                                }
                                break;

                            case XmlNodeType.EndElement:
                                // Elements written with an explicit end tag keep it, even when
                                // they are empty; <v></v> stays in that form.
                                writer.WriteFullEndElement();
                                break;

                            case XmlNodeType.Text:
                                writer.WriteString(reader.Value);
                                break;

                            case XmlNodeType.CDATA:
                                writer.WriteCData(reader.Value);
                                break;

                            case XmlNodeType.Whitespace:
                            case XmlNodeType.SignificantWhitespace:
                                writer.WriteWhitespace(reader.Value);
                                break;

                            case XmlNodeType.ProcessingInstruction:
                            case XmlNodeType.XmlDeclaration:
                                // The XML declaration arrives as its own node type and is
                                // forwarded as a processing instruction named "xml".
                                writer.WriteProcessingInstruction(reader.Name, reader.Value);
                                break;

                            case XmlNodeType.Comment:
                                writer.WriteComment(reader.Value);
                                break;

                            case XmlNodeType.DocumentType:
                                writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
        }


        static string GETSTRING(XmlWriter writer, StringBuilder sb)
        {
            writer.Flush();
            return sb.ToString();
        }

        /// <summary>
        /// Loads the whole file first, so outputPath may be the same as inputPath; whitespace is
        /// preserved.
        /// </summary>
        public static void RemoveXPrefix(string inputPath, string outputPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true; // שמירת כל ההזחות והרווחים המקוריים
            doc.Load(inputPath);

            RemoveXPrefix(doc);

            doc.Save(outputPath);
        }

        /// <summary>
        /// Uses whatever namespace the root binds to "x", not the fixed XNamespace. Returns without
        /// changes when the document has no root or "x" is not bound.
        /// </summary>
        public static void RemoveXPrefix(XmlDocument doc)
        {
            if (doc.DocumentElement == null) return;

            // GetNamespaceOfPrefix returns an empty string when the prefix is not in scope, and
            // the next line tests for that.
            string xNs = doc.DocumentElement.GetNamespaceOfPrefix("x");
            if (string.IsNullOrEmpty(xNs)) return;

            // 1. עבור על כל האלמנטים בצורה רקורסיבית והסר קידומת אם מדובר באלמנטים מקידומת x
            StripPrefixesRecursive(doc, doc.DocumentElement, xNs);

            // 2. הסר הגדרת שמות xmlns:x
            RemoveXmlnsXDeclarations(doc.DocumentElement);

            // 3. הוסף הגדרת Namespace ברירת מחדל אם היא חסרה
            string defaultNs = doc.DocumentElement.GetAttribute("xmlns");
            if (string.IsNullOrEmpty(defaultNs) || defaultNs != xNs)
            {
                // doc.DocumentElement is read again at each step rather than kept in a variable,
                // because StripPrefixesRecursive replaces a prefixed root with a new element.
                doc.DocumentElement.SetAttribute("xmlns", xNs);
            }
        }

        /// <summary>
        /// Works bottom-up: children are handled before their parent, so when a parent is rebuilt
        /// it takes over children that were already rewritten.
        /// </summary>
        private static void StripPrefixesRecursive(XmlDocument doc, XmlElement element, string xNs)
        {
            // ביצוע רקורסיה על תתי האלמנטים (מלמטה למעלה)
            XmlNode next;
            for (XmlNode child = element.FirstChild; child != null; child = next)
            {
                // Read before recursing, because ReplaceChild detaches the child it replaces, and
                // a detached node's NextSibling is null.
                next = child.NextSibling;
                if (child.NodeType == XmlNodeType.Element)
                {
                    StripPrefixesRecursive(doc, (XmlElement)child, xNs);
                }
            }

            // טיפול באלמנט הנוכחי אם הוא שייך ל-Namespace שהגדרנו כ-x
            if (element.NamespaceURI == xNs && !string.IsNullOrEmpty(element.Prefix))
            {
                // יצירת אלמנט חדש עם אותו שם ללא קידומת
                XmlElement newElem = doc.CreateElement(element.LocalName, xNs);

                // העברת כל ה-attributes (כפי שמופיעים ב-XML המקורי, כולל קידומות שלהם)
                foreach (XmlAttribute attr in element.Attributes)
                {
                    // דילוג על הגדרות XMLns ישנות
                    if (attr.NamespaceURI == XmlnsNs && attr.LocalName == "x") continue;

                    // An attribute in the x namespace becomes an unqualified attribute with the
                    // same local name and value.
                    if (!string.IsNullOrEmpty(attr.NamespaceURI) && attr.NamespaceURI == xNs && attr.NamespaceURI != XmlnsNs)
                    {
                        // אם ה-attribute הוא בתוך אותו Namespace שלנו (והוא לא xmlns), הפחת קידומת ב-attribute
                        XmlAttribute newAttr = doc.CreateAttribute(attr.LocalName);
                        newAttr.Value = attr.Value;
                        newElem.Attributes.Append(newAttr);
                    }
                    else
                    {
                        // כל שאר ה-attributes (כקידומת r, או זמן / ללא קידומת) נותרים כפי שהם
                        XmlAttribute clonedAttr = (XmlAttribute)attr.Clone();
                        newElem.Attributes.Append(clonedAttr);
                    }
                }

                // העברת כל התתי-אלמנטים לאלמנט החדש
                while (element.HasChildNodes)
                {
                    // AppendChild first removes a node from its current parent, so FirstChild
                    // advances on each pass until the old element has no children left.
                    newElem.AppendChild(element.FirstChild);
                }

                // החלפת האלמנט הקיים באלמנט החדש
                element.ParentNode.ReplaceChild(newElem, element);
            }
        }

        /// <summary>
        /// Removes xmlns:x from every element in the subtree, including elements that were not
        /// rebuilt because they had no prefix.
        /// </summary>
        private static void RemoveXmlnsXDeclarations(XmlElement element)
        {
            XmlAttribute attr = element.GetAttributeNode("x", XmlnsNs);
            if (attr != null)
            {
                element.Attributes.Remove(attr);
            }
            for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    RemoveXmlnsXDeclarations((XmlElement)child);
                }
            }
        }
    }


    /// <summary>
    /// The per-file raises fill all six properties; the package-level raises fill only
    /// SourceXLSXFile and TargetXLSXFile, so handlers must allow SourceFilePath to be null.
    /// </summary>
    public class ExcelXLSXNormalizerEventsArgs : EventArgs
    {
        public string SourceXLSXFile { get; set; }
        public string TargetXLSXFile { get; set; }
        public string RootSourceDirectory { get; set; }
        public string RootTargetDirectory { get; set; }
        /// <summary>
        /// The pipeline reads these two paths back only after OnBeforeNormalize.
        /// </summary>
        public string SourceFilePath { get; set; }    // Source may be changed
        public string TargetFilePath { get; set; }    // Target may be changed
    }


    /// <summary>
    /// Rewrites every file under a folder, in place, with two-space indentation and "\n" line
    /// breaks.
    /// </summary>
    public class Prettifier
    {
        public static void Prettify(string sourceDirectory)
        {
            // Every file found here must parse as XML, because XmlDocument.Load throws otherwise.
            string[] paths = Directory.GetFiles(sourceDirectory, "*.*", SearchOption.AllDirectories);
            foreach (string path in paths)
            {
                XmlDocument doc = new XmlDocument();

                // The whole document is loaded before the writer opens the same path, because
                // opening that path for writing truncates the file.
                doc.Load(path);

                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "  ",
                    NewLineChars = "\n",
                    NewLineHandling = NewLineHandling.Replace,
                    Encoding = Encoding.UTF8
                };

                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    doc.Save(writer);
                }
            }
        }
    }
}
