using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Description;
using System.Xml;
using System.Data;
using System.Data.SqlTypes;
using System.Reflection;
using ZalviRo.dordelix;
using ZalviRo.dordelix.IO;
using ZalviRo.dordelix.Misc;
using System.Text;
using System.IO;

using ZalviRo.Data;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using ZalviRo.dordelix.Collections;

namespace ZalviRo.Web.Services.Client
{
    public static class Helper
    {
        /// <summary>
        /// Orders keys by Index alone, so two keys with the same Index but different paths compare
        /// as equal.
        /// </summary>
        private class MyComparer : IComparer<MapIndexAndPath2NodeKey>
        {
            #region IComparer<MapIndexAndPath2NodeKey> Members

            public int Compare(MapIndexAndPath2NodeKey x, MapIndexAndPath2NodeKey y)
            {
                // Subtraction can overflow only when the indexes are close to int limits; the
                // indexes used here are far below that.
                return x.Index - y.Index;
            }

            #endregion
        }

        private static XmlDocument domDoc = new XmlDocument();
        /// <summary>This method returns a new instance of thetype passed as parameter.
        /// Requirements:
        /// <list type="bullet">
        ///		<item>
        ///			<description>The passed parameter must an instance of System.Type class.</description>
        ///		</item>
        ///		<item>
        ///			<description>The type must have a parameterless default constructor.</description>
        ///		</item>
        ///		<item>
        ///			<description>Note there is a special case for string type. If string is passed as parameter, this method will return the empty string <i>(not null)</i></description>
        ///		</item>
        /// </list>
        /// </summary>
        /// <param name="type" >Rerprents the type onto which InvokeConstructor is called. </param>
        public static object InvokeConstructor(Type type)
        {
            return InvokeConstructor(type, Common.DefaultArraySize);
        }
        /// <summary>This method returns a new instance of thetype passed as parameter.
        /// Requirements:
        /// <list type="bullet">
        ///		<item>
        ///			<description>The passed parameter must an instance of System.Type class.</description>
        ///		</item>
        ///		<item>
        ///			<description>The type must have a parameterless default constructor.</description>
        ///		</item>
        ///		<item>
        ///			<description>Note there is a special case for string type. If string is passed as parameter, this method will return the empty string <i>(not null)</i></description>
        ///		</item>
        /// </list>
        /// </summary>
        /// <param name="type" >Rerprents the type onto which InvokeConstructor is called. </param>
        /// <param name="defaultArraySize" >If type is array and if constructor with single parameter as integer exists, use this value for size of the array.</param>
        public static object InvokeConstructor(Type type, int defaultArraySize)
        {

            if (type.Name == "NutritionClass" || "AudienceRating" == type.Name
                || "AudienceRating" == type.Name
                || "DataViewManager" == type.Name)
            {
                Type t = Type.GetType(type.Name, false);
            }
            // Strings have no parameterless constructor, so the empty string is returned here
            // instead of null.
            if (typeof(string) == type)
            {
                return "";
            }
            // Takes the first declared enum name, so the enum must have at least one member or
            // indexing throws.
            if (type.IsEnum && ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(type) == typeof(string))
            {
                return Enum.GetNames(type)[0];
            }
            // XmlAttribute and XmlNode cannot be built through a public constructor, so they are
            // created from the shared static document.
            if (type == typeof(XmlAttribute))
            {
                return domDoc.CreateAttribute("attr");
            }
            if (type == typeof(XmlNode))
            {
                return domDoc.CreateElement("element");
            }

            ConstructorInfo constructorInfo;
            if (type.IsArray)
            {
                // For an array type this finds the constructor taking a single length; a
                // multi-dimensional array has no such constructor and falls through.
                constructorInfo = type.GetConstructor(new Type[] { typeof(int) });
                if (null != constructorInfo)
                {
                    return constructorInfo.Invoke(new object[] { defaultArraySize });
                }
            }
            constructorInfo = type.GetConstructor(new Type[] { } );
            // Callers get null, not an exception, when the type has no parameterless constructor.
            if (constructorInfo == null)
            {
                         return null;
            }
            return constructorInfo.Invoke(new object[] { });
        }

        public static String GetValueAsStringForDebug(object v)
        {
            if (null == v)
            {
                return "null";
            }
            Type t = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(v.GetType());
            // Simple and SQL types are converted straight to text; any other object is listed as
            // its public properties.
            if (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(t) || ZalviRo.dordelix.Misc.Converter.IsSqlType(t))
            {
                return ZalviRo.dordelix.Misc.Converter.ChangeType(v, typeof(string)).ToString();
            }
            String s = "{ ";
            foreach (PropertyInfo pi in t.GetProperties())
            {
                // Stays as this marker when the property has no getter, so every property still
                // shows up in the output.
                Object obj = "<CAN'T READ>";
                if (pi.CanRead)
                {
                    try
                    {
                        obj = pi.GetValue(v, null);
                    }
                    catch (Exception)
                    {
                        // A getter that throws is shown as a marker, so one failing property does
                        // not stop the whole dump.
                        obj = "<COULD NOT READ>";
                    }
                }

                s += pi.Name + "=" + (null == obj ? "<null>" : obj.ToString()) + "; ";
            }
            s += " }";

            return s;
        }

        public static String GetValueAsJson(object v)
        {
            if (null == v)
            {
                // This marker is the same text GetValueFromJson treats as null, so the two methods
                // round-trip a null value.
                return "<null>";
            }
            MemoryStream stream1 = new MemoryStream();

            Type t = v.GetType();
            System.Runtime.Serialization.Json.DataContractJsonSerializer json = new System.Runtime.Serialization.Json.DataContractJsonSerializer(t);
            json.WriteObject(stream1, v);
            // The stream is rewound so the reader starts at the serialized text rather than at its
            // end.
            stream1.Position = 0;

            StreamReader sr = new StreamReader(stream1);
            return sr.ReadToEnd();
        }

        // This function returns all properties accessible and concatenate them as string. 
        // It is used to compute unique signature of the object (that will be hashed)
        private static string browseAndConcatProps(Object obj)
        {
            return browseAndConcatProps(obj, new List<object>());
        }

        // ancestors holds the objects on the current path, so an object met again below itself is not browsed twice.
        private static string browseAndConcatProps(Object obj, List<object> ancestors)
        {
            if (obj == null)
            {
                // A null contributes only the separator, so different places where null appears
                // still change the signature.
                return BOM;
            }              
            String s = "";
            if (ZalviRo.dordelix.Misc.Helper.IsTypeReadable(obj.GetType()))
            {
                // The type name is included so that equal text from different types gives a
                // different signature.
                s = obj.GetType().Name + ":" + BOM;
                s += obj.ToString()+BOM;
                return s;
            }

            if (ancestors.Exists(a => Object.ReferenceEquals(a, obj)))
            {
                return s;
            }
            ancestors.Add(obj);
            if (obj.GetType().IsArray)
            {
                foreach (Object o in ((Array)obj))
                {
                    s +=  browseAndConcatProps(o, ancestors);
                }
                ancestors.RemoveAt(ancestors.Count - 1);
                return s;            
            }
            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                s += pi.Name + ":" + BOM;
                try
                {
                    Object o = pi.GetValue(obj, null);
                    // Skips a property that returns an object equal to its owner, which would
                    // otherwise recurse forever.
                    if (!obj.Equals(o))
                    {
                        s += browseAndConcatProps(o, ancestors) + BOM;
                    }
                }
                catch (Exception)
                {
                }
            }
            ancestors.RemoveAt(ancestors.Count - 1);
            return s;
        }

        /// <summary>
        /// Computes the unique fingerprint of the passed object.
        /// </summary>
        /// <param name="obj">The passed object.</param>
        public static String GetValueAsMD5(Object obj)
        {
            String sInput = browseAndConcatProps(obj);
            // The text is hashed as UTF-16 bytes, so the same object always gives the same
            // hyphen-separated hex digest.
            UnicodeEncoding encoding = new UnicodeEncoding();
            Byte[] input = encoding.GetBytes(sInput);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            Byte[] result = md5.ComputeHash(input);
            return BitConverter.ToString(result);
        }

        public static Object GetValueFromJson(string s, Type objType)
        {
            // Accepts the "<null>" marker written by GetValueAsJson as meaning null.
            if (null == s || "<null>" == s)
            {
                return null;                
            }
            Stream ms = ZalviRo.dordelix.IO.Streams.CreateStreamFromString(s);

            Object obj = new System.Runtime.Serialization.Json.DataContractJsonSerializer(objType).ReadObject(ms);
            return obj;

        }

        /// <summary>This function creates a DataSet from output of the call to invoke_CallMethod. No rule is applied to derive the DataSet.
        /// <para>If called with invoke_CallMethod result, it derives a DataSet from the figure described bellow.</para>
        /// </summary>
        /// <param name="v">Returned value from call to invoke_CallMethod</param>
        /// <returns>Flattened DataSet</returns>
        public static DataSet GetValueAsFlattenedDataSetForDebug(Object v)
        {
            TreatArrayReturnValueAs tarv = TreatArrayReturnValueAs.SQL2005_ALL_RESULTS;
            // The array branch below never runs because this line always resets the value to
            // Default.
            tarv = TreatArrayReturnValueAs.Default;
            // v must not be null, because GetType is called on it right away.
            Type t = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(v.GetType());

            if (typeof(DataSet) == t)
            {
                return (DataSet)v;
            }
            if (typeof(DataTable) == t)
            {
                DataTable dt = (DataTable)v;
                DataSet ds = new DataSet();
                // The table is added as it is, so it must not already belong to another DataSet or
                // Add throws.
                ds.Tables.Add(dt);
                return ds;
            }
            if (t.IsArray && tarv == TreatArrayReturnValueAs.SQL2005_ALL_RESULTS)
            {
                return (DataSet)((Array)v).GetValue(0);
            }
            return new ObjectToFlatDataSet(v.GetType(), ObjectToFlatDataSet.GenerateBehavior.Default).GenerateDataSet(v);
        }
        /// <summary>This function creates and return a string representation of the DataSet.
        /// </summary>
        /// <param name="ds">The DataSet to use.</param>
        /// <returns>An string representation.</returns>
        public static String GetDataSetAsStringForDebug(DataSet ds)
        {
            return GetDataSetAsStringForDebug(ds, 0);
        }
        public static String GetDataSetAsStringForDebug(DataSet ds, int index)
        {
            String s = "";

            // Column metadata and row values are built up in this builder; the string s is never
            // returned.
            StringBuilder allRows = new StringBuilder(100000);

            var en = from data in ds.Tables[index].AsEnumerable() select new IndexBasedIEnumerable<DataRow>(data);

            foreach (DataColumn dc in ds.Tables[index].Columns)
            {
                allRows.Append(dc.ColumnName + "," + dc.DataType.FullName + "," + dc.MaxLength.ToString() + "," + dc.AllowDBNull.ToString() + "\r\n");
            }
            allRows.Append("\r\n");

            // Counts the rows up front, which walks the whole sequence once before the loop walks
            // it again.
            int rc = en.Count();

            foreach (Object row in en)
            {
                IndexBasedIEnumerable<DataRow> dr = row as IndexBasedIEnumerable<DataRow>;
                int cc = dr.ALL.Table.Columns.Count;
                for (int i = 0; i < cc; i++)
                {
                    Object o = dr.ALL[i];
                    // Each cell ends with a tab; rows are not separated by line breaks in the
                    // builder.
                    allRows.Append((o == null ? "" : o.ToString()) + "\t");
                }
                s += "\r\n";
            }
            return allRows.ToString();
        }

        #region OMI Create to PropertyNodesMap
        /// <summary>This function builds the index to PropertyNodeXO map from the input parameters.
        /// </summary>
        /// <param name="omi">The OperationMethodInformation object (OMI object)</param>
        /// <returns>MapIndexAndPath2Node. A collection of NodeIndex and PropertyNodeXO pairs. Note that the nodes may not be all part of the returned value. To access only a particular comp[onent, use PropertyNodeXO.GetDescendant function.</returns>
        public static MapIndexAndPath2Node CreateMapIndexAndPath2NodeFromMethodPropertiesAndParameters(OneMethodInfo omi)
        {
            MapIndexAndPath2Node map = new MapIndexAndPath2Node();

            Browsers.OMIPropertiesAndParametersBrowserFillMapIndexAndPath2Node fillNodesBrowser = new Browsers.OMIPropertiesAndParametersBrowserFillMapIndexAndPath2Node(map);
            fillNodesBrowser.BrowseNodes(omi,Common.PropertiesPrefix,Common.ParametersPrefix);

            // Sorting by Index lets the entries be walked in index order; keys with the same Index
            // would make this constructor throw.
            SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO> sl = new SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO>(map, new MyComparer());
            foreach (KeyValuePair<MapIndexAndPath2NodeKey, PropertyNodeXO> kvp in sl)
            {
            }

            return map;
        }
        #endregion

        #region Single PropertyNodeXO to NodeIndexToPropertyNodeMap
        /// <summary>This function builds the index to PropertyNodeXO map from the single  PropertyNodeXO object.
        /// </summary>
        /// <param name="node">A PropertyNodeXO object.</param>
        /// <param name="prefix">A "path" prefix that describesthe current PropertyNodeXO current position in the context of a large structure.</param>
        /// <returns>MapIndexAndPath2Node. A collection of NodeIndex and PropertyNodeXO pairs.</returns>
        public static MapIndexAndPath2Node CreateMapIndexAndPath2NodeFromNode(PropertyNodeXO node, String prefix)
        {
            MapIndexAndPath2Node map = new MapIndexAndPath2Node();
            Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node fillNodesBrowser = new Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node(map, ParameterDirectionEnum.UNDEFINED);
            fillNodesBrowser.BrowseNode(node, prefix);

            return map;
        }
        #endregion


        /// <summary>This function builds the index to PropertyNodeXO map from a list of PropertyNodeXO object.
        /// </summary>
        /// <param name="nodes">A list of PropertyNodeXO object.</param>
        /// <param name="prefix">A "path" prefix that describesthe current PropertyNodeXO current position in the context of a large structure.</param>
        /// <returns>MapIndexAndPath2Node. A collection of NodeIndex and PropertyNodeXO pairs.</returns>
        public static MapIndexAndPath2Node CreateMapIndexAndPath2NodeFromNodes(List<PropertyNodeXO> nodes, String prefix)
        {
            MapIndexAndPath2Node map = new MapIndexAndPath2Node();
            Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node fillNodesBrowser = new Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node(map, ParameterDirectionEnum.UNDEFINED);
            foreach (PropertyNodeXO node in nodes)
            {
                fillNodesBrowser.BrowseNode(node, prefix);
            }

            return map;
        }

        #region OMI return value Create to NodeIndexToPropertyNodeMap
        /// <summary>This function builds the index to PropertyNodeXO map from the input parameters.
        /// </summary>
        /// <param name="omi">The OperationMethodInformation object (OMI object)</param>
        /// <returns>MapIndexAndPath2Node. A collection of NodeIndex and PropertyNodeXO pairs.</returns>
        public static MapIndexAndPath2Node CreateMapIndexAndPath2NodeFromMethodReturnValue(OneMethodInfo omi)
        {

            MapIndexAndPath2Node map = new MapIndexAndPath2Node();

            Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node fillNodesBrowser = new Browsers.PropertyNodeBrowserFillMapIndexAndPath2Node(map, ParameterDirectionEnum.Out);
            // Return value nodes start at index 100000 so they stay clear of the indexes given to
            // properties and parameters.
            fillNodesBrowser.Index = 100000;
            fillNodesBrowser.BrowseNode(omi.ReturnValueRootNode, Common.ReturnValuePrefix);

            // following code it only there for debug purpose: print to debug the Map's content
            // ---------------------------------------------
            SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO> sl = new SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO>(map, new MyComparer());
            foreach (KeyValuePair<MapIndexAndPath2NodeKey, PropertyNodeXO> kvp in sl)
            {
                System.Diagnostics.Debug.WriteLine(">> >> >> {0}:{1}:{2}<- {3}", kvp.Value.Name, kvp.Key.Index, kvp.Value.ValueType, kvp.Key.ToString());
            }
            // ---------------------------------------------

            return map;
        }
        #endregion

        #region OMI Create to NodeIndexToPropertyNodeMap
        /// <summary>This function builds the index to PropertyNodeXO map from the passed OneMethodInfo object.
        /// </summary>
        /// <param name="omi">The OperationMethodInformation object (OMI object)</param>
        /// <returns>MapIndexAndPath2Node. A collection of NodeIndex and PropertyNodeXO pairs.</returns>
        public static MapIndexAndPath2Node CreateMapIndexAndPath2NodeFromMethod(OneMethodInfo omi)
        {
            var m1 = CreateMapIndexAndPath2NodeFromMethodPropertiesAndParameters(omi);
            var m2 = CreateMapIndexAndPath2NodeFromMethodReturnValue(omi);

            // Return value entries are merged into the properties and parameters map, which is
            // then returned.
            ZalviRo.dordelix.Collections.MergeDictionaries.Merge<MapIndexAndPath2NodeKey, PropertyNodeXO>(m1, m2);

            return m1;
        }
        #endregion

        /// <summary>This method creates the DataTable's Columns from object's properties.
        /// <para>The object is normally taken from a list, where all objects are of the same type.</para>
        /// <para>This method uses reflection to build the columns of this DataTable.
        /// Columns are derived from the properties of the object.
        /// A column is created for each readable property that also defines an accessible Set property.</para>
        /// <para>A Type to SQL mapping is used to create the columns with a given sizes</para>
        /// <para>A Type to SQL mapping is used to determine the type of the column to create. In the special case where a property
        /// has type Object, the returned object is retrived to determine the actual type of the column.</para>
        /// </summary>
        /// <param name="obj">An object from which the columns will be derived.</param>
        /// <param name="dt">The datatable to update.</param>
        public static void UpdateColumnsFromObject(Object obj, System.Data.DataTable dt)
        {
            if (obj == null)
            {
                return;
            }
            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                // This uses the property's declared type.
                Type t = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(pi.PropertyType);
                if (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(t))
                {
                    DataColumn dc = new DataColumn(pi.Name, t);
                    int size = ZalviRo.dordelix.Misc.Helper.GetTypeSize(t);
                    // MaxLength applies to string columns only; DataColumn refuses it on others.
                    if (t == typeof(string))
                    {
                        dc.MaxLength = size;
                    }
                    dt.Columns.Add(dc);
                }
            }
        }

        /// <summary>This method creates a DataRow and adds it to the passed DataTable.
        /// The method <b>UpdateColumnsFromObject</b> MUST have already been called before calling this method.
        /// </summary>
        /// <param name="obj">An object from wich the values will be taken to construct the DataRow.</param>
        /// <param name="dt">The datatable to update.</param>
        public static void UpdateRowsFromObject(Object obj, System.Data.DataTable dt)
        {
            if (obj == null)
            {
                return;
            }
            // The row is filled and then added to dt.
            DataRow dr = dt.NewRow();
            PropertyInfo[] pis = obj.GetType().GetProperties();
            int i = 0;
            foreach (PropertyInfo pi in pis)
            {
                if (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(pi.PropertyType)))
                {
                    Object o = pi.GetValue(obj, null);
                    // Values are set by position, so they line up with columns only if the same
                    // writable properties, in the same order, made the columns.
                    dr[i++] = ZalviRo.Data.Helper.DBNullIfNull(o, false);
                }
            }
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Splits a dotted path into its parts, so "a.b[1].c" gives "a", "b[1]" and "c"; an empty
        /// path gives an empty list.
        /// </summary>
        public static List<string> GetPathComponents(string path)
        {
            List<string> list = new List<string>();
            Match match = regexForGetPathComponents.Match(path);
            if (match != null && match.Groups != null)
            {
                for (int i = 1; i < match.Groups.Count; i++)
                {
                    foreach (Capture c in match.Groups[i].Captures)
                    {
                        list.Add(c.Value);
                    }
                }
            }
            return list;
        }

        private  static Regex regexForGetPathComponents = new Regex(@"(?:([^.]+)\.|([^.]+))*");

        /// <summary>
        /// If component is of the form name[digits], this sets name and index and returns true;
        /// otherwise both refs are left unchanged.
        /// </summary>
        public static bool IsArrayComponent(string component, ref string name, ref int index)
        {
            bool isAnArray = false;
            Match match = regexForIsArrayComponent.Match(component);
            if (match != null && match.Groups != null && match.Groups.Count > 2 && 1 == match.Groups[1].Captures.Count)
            {
                isAnArray = true;
                name = match.Groups[1].Captures[0].Value;
                // int.Parse throws OverflowException when the digits are too many for an int.
                index = int.Parse(match.Groups[2].Captures[0].Value);
            }
            return isAnArray;
        }

        /// <summary>
        /// The star lets the regex match an empty string, so text without brackets gives no capture
        /// and the method returns false.
        /// </summary>
        private static Regex regexForIsArrayComponent = new Regex(@"(?:([^\[]+)\[((?:\d)+)])*");

        /// <summary>
        /// Separator used in the signature text; a byte order mark followed by a line break is
        /// unlikely to occur inside property values.
        /// </summary>
        private static string BOM = "\uFEFF\r\n";

        static string putBraquettes(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                sb.Append('[');
                sb.Append(c);
                sb.Append(']');
            }
            return sb.ToString();
        }

        #region Regexes
        static String getArgumentTableName()
        {
            String s = "";
            return s;
        }
        #endregion
        /// <summary>
        /// Each letter of "parameters" is in its own character class; the path must start with a
        /// part, a dot, optional quotes and then that word.
        /// </summary>
        private static Regex regexForIsArgument = new Regex(@"^([^\.]+)\.[\""]?([p][a][r][a][m][e][t][e][r][s])[\""]?\.");
        private static Regex regexForIsArgumentTable = new Regex(@"^([^\.]+)\.[\""]?([<][o][u][t][p][u][t][>])[\""]?.*");
       
        /// <summary>
        /// True when the path's second part is "parameters", with or without double quotes around
        /// it.
        /// </summary>
        public static bool IsArgument(string s)
        {
            if (s == null)
                return false;
            
            Match match = regexForIsArgument.Match(s);
            if (match != null && match.Groups != null && match.Groups.Count > 0 && match.Groups[0].Captures.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// True when the second part of the path is the "&lt;output&gt;" table name, with or
        /// without quotes; anything may follow it.
        /// </summary>
        public static bool IsArgumentTable(string s)
        {
            if (s == null)
                return false;

            Match match = regexForIsArgumentTable.Match(s);
            if (match != null && match.Groups != null && match.Groups.Count > 0 && match.Groups[0].Captures.Count > 0)
                return true;
            return false;
        }

    }
}
