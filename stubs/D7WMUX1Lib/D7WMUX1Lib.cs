// Stand-in for the engine's COM converter D7WMUX1Lib (wmu2xmlXO), part of the absent native engine: it
// reads a web-menu file (.wmu) and hands its menu tree out as the XML that 118/096 read. The .wmu
// files read here are a plain text format of this stand-in's own (stubs/D7WMUX1Lib/README.md):
//   folder <text>                            a menu folder; deeper-indented lines below it are its items
//   query <text> = <project file> | <query>  a query item of a report project
//   sharedfolder <text> = <folder> [| calendar]  a shared folder (shown as a calendar of its dated files)
// Blank lines and lines starting with '#' are skipped; items are numbered 1, 2, ... in file order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace D7WMUX1Lib
{
    public interface Iwmu2xmlXO
    {
        void loadWMU(string FileName);
        string xml { get; }
    }

    public class wmu2xmlXOClass : Iwmu2xmlXO
    {
        public const string ArrayClass = "xmlArrayOfCOneMenuItemData";
        public const string FolderClass = "xmlCOneMenuFolderItemData";
        public const string QueryClass = "xmlCOneMenuQueryItemData";
        public const string SharedFolderClass = "xmlCOneMenuSharedFolderItemData";

        private string _xml;

        public string xml
        {
            get { return _xml; }
        }

        /// <summary>
        /// Reads the file and builds /document/root/right/data/item..., each folder holding its
        /// items under its own right/data. A relative project file is taken from the menu's folder.
        /// </summary>
        public void loadWMU(string FileName)
        {
            string path = Environment.ExpandEnvironmentVariables(FileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            var doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("document")).AppendChild(doc.CreateElement("root"));
            // Open levels: indentation of the folder line and the data element its items go into.
            var levels = new Stack<KeyValuePair<int, XmlElement>>();
            levels.Push(new KeyValuePair<int, XmlElement>(-1, newData(root)));
            int id = 0, lineNo = 0;

            foreach (string line in File.ReadAllLines(path))
            {
                lineNo++;
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                    continue;
                int indent = line.Length - line.TrimStart().Length;
                while (levels.Peek().Key >= indent)
                    levels.Pop();

                int space = text.IndexOfAny(new[] { ' ', '\t' });
                string kind = space < 0 ? text : text.Substring(0, space);
                string rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
                XmlElement item = doc.CreateElement("item");
                levels.Peek().Value.AppendChild(item);
                id++;

                if (kind == "folder")
                {
                    item.SetAttribute("classname", FolderClass);
                    addChild(item, "id", id.ToString());
                    addChild(item, "text", rest);
                    levels.Push(new KeyValuePair<int, XmlElement>(indent, newData(item)));
                }
                else if (kind == "query")
                {
                    int eq = rest.IndexOf('='), bar = rest.LastIndexOf('|');
                    if (eq < 0 || bar < eq)
                        throw new FormatException(path + "(" + lineNo + "): expected 'query <text> = <project file> | <query>'.");
                    string project = rest.Substring(eq + 1, bar - eq - 1).Trim();
                    item.SetAttribute("classname", QueryClass);
                    addChild(item, "id", id.ToString());
                    addChild(item, "text", rest.Substring(0, eq).Trim());
                    addChild(item, "filename", Path.Combine(folder, project));
                    addChild(item, "queryorreportname", rest.Substring(bar + 1).Trim());
                }
                else if (kind == "sharedfolder")
                {
                    int eq = rest.IndexOf('='), bar = rest.IndexOf('|');
                    if (eq < 0)
                        throw new FormatException(path + "(" + lineNo + "): expected 'sharedfolder <text> = <folder> [| calendar]'.");
                    string target = (bar < eq ? rest.Substring(eq + 1) : rest.Substring(eq + 1, bar - eq - 1)).Trim();
                    item.SetAttribute("classname", SharedFolderClass);
                    addChild(item, "id", id.ToString());
                    addChild(item, "text", rest.Substring(0, eq).Trim());
                    addChild(item, "physicalpath", Path.Combine(folder, target));
                    addChild(item, "bshowfolderascalendar", bar > eq && rest.Substring(bar + 1).Trim() == "calendar" ? "1" : "0");
                }
                else
                {
                    throw new FormatException(path + "(" + lineNo + "): unknown item '" + kind + "'.");
                }
            }
            _xml = doc.OuterXml;
        }

        private static XmlElement newData(XmlElement parent)
        {
            XmlElement right = parent.OwnerDocument.CreateElement("right");
            right.SetAttribute("classname", ArrayClass);
            parent.AppendChild(right);
            return (XmlElement)right.AppendChild(parent.OwnerDocument.CreateElement("data"));
        }

        private static void addChild(XmlElement parent, string name, string value)
        {
            parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = value;
        }
    }
}
