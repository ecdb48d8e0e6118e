using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalviRo.Data.Objects;
using ZalviRo.Data;
using System.Xml;
using System.IO;
using ZalviRo.dordelix.Xml;

namespace ZalviRo.Web.Services.Client.Data
{
    public class ViewOMIParametersAndValueAsTables : ViewObjectToDatasetGeneratedInfosAsTables
    {
        string omiAsXML;
        MapIndexAndPath2Node mapParametersIndexAndPath2Node;
        Dictionary<string, ObjectToDatasetGeneratedInfos> parametersGeneratedInfos;
        MapPath2Node mapParametersPath2Node;
        bool showAllParameterTables = false;
        bool showOutputTableAlways = false;
        bool enableArtificialFieldForArray = true;

        public ViewOMIParametersAndValueAsTables(string omiAsXML, 
            MapIndexAndPath2Node mapParametersIndexAndPath2Node,
            ObjectToDatasetGeneratedInfos objectGeneratedInfos,
            Dictionary<string, ObjectToDatasetGeneratedInfos> parametersGeneratedInfos)
            : base(objectGeneratedInfos)
        {
            this.omiAsXML = omiAsXML;
            this.mapParametersIndexAndPath2Node = mapParametersIndexAndPath2Node;
            this.parametersGeneratedInfos = parametersGeneratedInfos;
            this.mapParametersPath2Node = this.mapParametersIndexAndPath2Node.ToMapPath2Node();
        }

        public string OmiAsXML
        {
            get
            {
                return this.omiAsXML;
            }
        }

        public MapIndexAndPath2Node MapParametersIndexAndPath2Node
        {
            get
            {
                return this.mapParametersIndexAndPath2Node;
            }
        }

        public Dictionary<string, ObjectToDatasetGeneratedInfos> ParametersGeneratedInfos
        {
            get
            {
                return this.parametersGeneratedInfos;
            }
        }

        public bool ShowAllParameterTables { get => showAllParameterTables; set => showAllParameterTables = value; }
        public bool ShowOutputTableAlways { get => showOutputTableAlways; set => showOutputTableAlways = value; }
        public bool EnableArtificialFieldForArray { get => enableArtificialFieldForArray; set => enableArtificialFieldForArray = value; }

        public static string BuildOutputBasePath(string rootName)
        {
            return Data.ObjectToDataSet.BuildName(rootName, "<output>");
        }

        public static bool IsParametersPath(string path, string rootName)
        {
            return path == Data.ObjectToDataSet.BuildName(rootName, "parameters");
        }

        public static bool IsOutputTablePath(string path, string rootName)
        {
            return BuildOutputBasePath(rootName) == path;
        }

        public static bool StartsWithOutputTablePath(string path, string rootName)
        {
            string basePath = BuildOutputBasePath(rootName);
            return path.Length >= basePath.Length && path.StartsWith(basePath);
        }


        public static string GetOutputParameterName(string path, string rootName)
        {
            if (!StartsWithOutputTablePath(path, rootName))
            {
                throw new Exception("path [" + path + "] is not a parameter path");
            }

            string parameterName = (Data.ObjectToDataSet.SplitPath(path)[2]);
            return parameterName;
        }
        public static string GetOutputTableName(string path, string rootName)
        {
            if (!StartsWithOutputTablePath(path, rootName))
            {
                throw new Exception("path [" + path + "] is not a parameter path");
            }

            string basePath = BuildOutputBasePath(rootName);
            string tableName = path.Substring(basePath.Length + 1);
            return tableName;
        }


        public override List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> GetTables(string path)
        {
            string _path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');

            if (StartsWithOutputTablePath(_path, this.RootName) && !this.isOutputTablePath(_path))
            {
                return this.GetOutputTables(_path);
            }

            List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> ret
                = new List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment>();

            if (this.IsParametersPath(_path))
            {
                return ret;
            }

            if (this.isOutputTablePath(_path))
            {
                SortedList<string, ObjectToDatasetGeneratedInfos.OneTableAndOneComment> sortedListOutpoutTables
                    = new SortedList<string, ObjectToDatasetGeneratedInfos.OneTableAndOneComment>();


                foreach (var tpl in this.parametersGeneratedInfos)
                {
                    bool mustShow = this.showAllParameterTables;
                    if (!mustShow)
                    {
                        mustShow = !this.isInputParameterOnly(tpl.Key);
                    }
                    if (mustShow)
                    {
                        string name = Data.ObjectToDataSet.BuildName(_path, tpl.Key);
                        name = ZalviRo.Data.Helper.AddDelimitersOnPath(name, '.', '"');
                        sortedListOutpoutTables.Add(tpl.Key, new ObjectToDatasetGeneratedInfos.OneTableAndOneComment { Name = name, Comments = "" });
                    }

                }
                ret.AddRange(sortedListOutpoutTables.Values);
                return ret;
            }

            if (_path == this.RootName)
            {
                ret.Add(new ObjectToDatasetGeneratedInfos.OneTableAndOneComment
                {
                    Name = Data.ObjectToDataSet.BuildName(_path
                        , ZalviRo.Data.Helper.AddDelimiter("parameters", '"'))
                            , Comments = "Needed to define Web Method arguments"
                });

                string outputTable = Data.ObjectToDataSet.BuildName(_path, ZalviRo.Data.Helper.AddDelimiter("<output>", '"'));

                bool mustShow = this.showOutputTableAlways;
                if (!mustShow)
                {
                    mustShow = GetTables(outputTable).Count() > 0;
                }
                if (mustShow)
                {
                    ret.Add(new ObjectToDatasetGeneratedInfos.OneTableAndOneComment
                    {
                        Name = outputTable
                            ,
                        Comments = "Contains Web Method arguments value after invocation"
                    });
                }
            }


            ret.AddRange(base.GetTables(_path));
            return ret;
        }

        public override List<DataColumn> GetColumns(string path)
        {
            string _path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');
            if (StartsWithOutputTablePath(_path, this.RootName) && !this.isOutputTablePath(_path))
            {
                return this.getParameterTableColumns(_path);
            }
            else if (this.IsParametersPath(_path))
            {
                return this.getParametersColumns();
            }
            else if (this.isOutputTablePath(_path))
            {
                return new List<DataColumn>();
            }
            return base.GetColumns(_path);
        }

        public string BuildOutputBasePath()
        {
            return ViewOMIParametersAndValueAsTables.BuildOutputBasePath(this.RootName);
        }

        public bool IsParametersPath(string path)
        {
            return ViewOMIParametersAndValueAsTables.IsParametersPath(path, this.RootName);
        }

        private bool isOutputTablePath(string path)
        {
            return ViewOMIParametersAndValueAsTables.IsOutputTablePath(path, this.RootName);
        }

        private bool startsWithOutputTablePath(string path)
        {
            return ViewOMIParametersAndValueAsTables.StartsWithOutputTablePath(path, this.RootName);
        }


        private string getOutputParameterName(string path)
        {
            return ViewOMIParametersAndValueAsTables.GetOutputParameterName(path, this.RootName);
        }
        private string getParameterTableName(string path)
        {
            return ViewOMIParametersAndValueAsTables.GetOutputTableName(path, this.RootName);
        }

        private ViewObjectToDatasetGeneratedInfosAsTables prepareViewRootNodeAsTables(string path, out string pathToUse)
        {
            string parameterName = this.getOutputParameterName(path);

            string tableName = this.getParameterTableName(path);
            pathToUse = tableName;

            return new ViewObjectToDatasetGeneratedInfosAsTables(this.parametersGeneratedInfos[parameterName]);
        }

        private List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> GetOutputTables(string path)
        {
            string pathToUse;
            ViewObjectToDatasetGeneratedInfosAsTables v = this.prepareViewRootNodeAsTables(path, out pathToUse);
            List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> ret = v.GetTables(pathToUse);
            List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> rslt = new List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment>();
            foreach (var one in ret)
            {
                one.Name = ZalviRo.Data.Helper.AddDelimitersOnPath(one.Name, '.', '"');
            }
            string prefix = Data.ObjectToDataSet.BuildName(ZalviRo.Data.Helper.AddDelimiter(this.RootName, '"')
                , ZalviRo.Data.Helper.AddDelimiter("<output>", '"'));
            foreach (var one in ret)
            {
                rslt.Add(new ObjectToDatasetGeneratedInfos.OneTableAndOneComment
                {
                    Name = Data.ObjectToDataSet.BuildName(prefix, one.Name),
                    Comments = one.Comments
                });
            }
            return rslt;
        }

        private List<DataColumn> getParameterTableColumns(string path)
        {
            string pathToUse;
            ViewObjectToDatasetGeneratedInfosAsTables v = this.prepareViewRootNodeAsTables(path, out pathToUse);
            List<DataColumn> ret = v.GetColumns(pathToUse);
            return ret;
        }

        protected virtual object getParameterColumnInfos(PropertyNodeXO parameterNode)
        {
            return new ParameterColumnInfos(this, parameterNode);
        }

        protected virtual object getOmiColumnInfos()
        {
            return new OmiColumnInfos(this);
        }

        private List<DataColumn> getParametersColumns()
        {
            List<DataColumn> ret = new List<DataColumn>();

            string sXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<document>
<type>zalviro_wsc_parameter_column_infos</type>
<data>zzz</data>
</document>";
            ParameterDirectionEnum parameterDirection = ParameterDirectionEnum.UNDEFINED;
            foreach (var tpl in this.mapParametersIndexAndPath2Node)
            {
                string path = tpl.Key.Path;
                PropertyNodeXO node = tpl.Value;
                if (node.NodeType != NodeType.ROOT)
                {
                    if (node.NodeType == NodeType.Parameter)
                    {
                        parameterDirection = node.ParameterDirection;
                    }
                    if (parameterDirection != ParameterDirectionEnum.Out)
                    {
                        DataColumn artificialField = null;

                        Type nullableType = dordelix.Misc.Helper.GetUnderlyingType(node.ValueType);
                        bool isTypeReadable = dordelix.Misc.Helper.IsTypeReadable(nullableType);
                        bool isArray = nullableType.IsArray;

                        DataColumn dataColumn = new DataColumn(node.FullPath, nullableType);

                        XmlDocument infosDoc = new XmlDocument();
                        infosDoc.InnerXml = sXml;
                        XmlNode infosNode = infosDoc.SelectSingleNode("//data");
                        object parameterColumnInfos = this.getParameterColumnInfos(node);
                        if (parameterColumnInfos != null)
                        {
                            infosNode.InnerText = dordelix.Xml.Helpers.ObjectToXml(parameterColumnInfos, parameterColumnInfos.GetType());
                        }
                        else
                        {
                            infosNode.InnerText = "";
                        }

                        if (isTypeReadable)
                        {
                            string[] ss = node.KnownValues;
                            if (ss != null)
                            {
                                string comments = "Input = ";
                                bool first = true;
                                foreach (string s in ss)
                                {
                                    if (first)
                                    {
                                        first = false;
                                    }
                                    else
                                    {
                                        comments += "|";
                                    }
                                    comments += s;
                                }
                                dataColumn.ExtendedProperties["Comments"] = comments;
                            }
                            else
                            {
                                dataColumn.ExtendedProperties["Comments"] = "Input (simple type)";
                            }
                        }
                        else if (isArray)
                        {
                            Type it = nullableType.GetElementType();
                            string comments = "Input (JSON Array only)";
                            string s;
                            if (dordelix.Misc.Helper.IsTypeReadable(it))
                            {
                                s = "<value>";
                            }
                            else
                            {
                                s = this.makeJsonSyntaxExample(it);
                            }
                            comments += "; eg: [" + s + ", ...]";

                            dataColumn.ExtendedProperties["Comments"] = comments;

                            if (this.enableArtificialFieldForArray)
                            {
                                artificialField = new DataColumn(node.FullPath + "[]", it);
                                if (dordelix.Misc.Helper.IsTypeReadable(it))
                                {
                                    artificialField.ExtendedProperties["Comments"]
                                        = "Input (simple type multi-values / IN predicat";
                                }
                                else
                                {
                                    string comments2 = "Input (JSON multi-values / IN predicat";
                                    s = this.makeJsonSyntaxExample(it);
                                    comments2 += "; eg: {jsonTag " + s + " }";

                                    artificialField.ExtendedProperties["Comments"] = comments2;
                                }
                            }
                        }
                        else
                        {
                            string comments = "Input (JSON only)";
                            string s = this.makeJsonSyntaxExample(nullableType);
                            comments += "; eg: " + s;

                            dataColumn.ExtendedProperties["Comments"] = comments;
                        }

                        DataColumnExtendedProperties.IUpdateDataColumnFromPropertyNode iUpdateDataColumnFromPropertyNode
                            = new DataColumnExtendedProperties.IUpdateDataColumnFromPropertyNode(node);
                        iUpdateDataColumnFromPropertyNode.UpdateDataColumn(null, dataColumn, null, null);

                        ret.Add(dataColumn);
                        if (null != artificialField)
                        {
                            ret.Add(artificialField);
                        }
                    }
                }
            }
            return ret;
        }

        private bool isInputParameterOnly(string parameterName)
        {
            bool ret = false;
            string path = Data.ObjectToDataSet.BuildName("parameters", parameterName);
            if (this.mapParametersPath2Node.ContainsKey(path))
            {
                if (this.mapParametersPath2Node[path].ParameterDirection == ParameterDirectionEnum.In)
                {
                    ret = true;
                }
            }
            return ret;
        }

        private string makeJsonSyntaxExample(Type type)
        {
            StringBuilder ret = new StringBuilder("{");
            System.Reflection.PropertyInfo[] props = type.GetProperties();
            bool first = true;
            foreach (System.Reflection.PropertyInfo p in props)
            {
                string desc = p.Name;
                if (first)
                {
                    first = false;
                }
                else
                {
                    ret.Append(",");
                }
                desc = desc.Replace("\"", "\"\"");
                ret.Append("\"");
                ret.Append(desc);
                ret.Append("\"");
                ret.Append(": <value>");
            }
            ret.Append("}");
            return ret.ToString();
        }

    }
}
