/*
 * Applies XML schema facts to a DataColumn. UpdateDataColumn works out a namespace and a lookup
 * path from its extra argument. That argument can be a PropertyNode, which is replaced by its
 * parent's ValueType, a Type carrying XmlTypeAttribute, or null, which uses the web method's
 * SoapDocumentMethodAttribute. It searches that namespace's PathAndSimpleType list with ever
 * looser suffix and regex tests, and caches the result per instance. updateDataColumnIfRequired
 * then applies restriction facets or a bcd type name, and after that the date/time marking.
 */
namespace ZalviRo.Web.Services.Client.Data.DataColumnExtendedProperties
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using ZalviRo.Data;
  using ZalviRo.Data.DataColumnExtendedProperties;
  using ZalviRo.Web.Services.Client.Schema;
  using System.Text.RegularExpressions;
  using System.Data;
  using System.Data.SqlTypes;
  using System.Xml.Schema;
  using System.Xml;

  internal class IUpdateDataColumnImpl : IUpdateDataColumn
  {
    /// <summary>
    /// pattern key ... value is a Regex pattern to be used for validation.
    /// </summary>
    public static string                       PatternKey        = "pattern";

    /// <summary>
    /// Source of the PathAndSimpleType list for each namespace, read through GetList only on a
    /// cache miss.
    /// </summary>
    protected MapNameSpace2SimpleTypeList       mapNameSpace2SimpleTypeList;
    /// <summary>
    /// Read only in the null-extra branch, for the method's SoapDocumentMethodAttribute and Name.
    /// </summary>
    protected IOneMethodInfo                    omi;
    /// <summary>
    /// Cache keyed by "namespace~owner.column"; null results are stored too, so a failed search is
    /// not repeated for the same key.
    /// </summary>
    private   Dictionary<string, PathAndSimpleType> mapPathToPathAndSimpleType = new Dictionary<string, PathAndSimpleType>();

    public IUpdateDataColumnImpl(MapNameSpace2SimpleTypeList mapNameSpace2SimpleTypeList, IOneMethodInfo omi)
    {
      this.mapNameSpace2SimpleTypeList = mapNameSpace2SimpleTypeList;
      this.omi = omi;
    }

    /// <summary>
    /// Returns the capture count of the first match, which is 1 on success and 0 otherwise, so
    /// callers use "&gt; 0" as a match test.
    /// </summary>
    private int getMatchCount(Regex regex, string s)
    {
      Match m = regex.Match(s);
      if (null == m)
        return 0;
      CaptureCollection cc = m.Captures;
      if (null == cc)
        return 0;
      return cc.Count;
    }

    /// <summary>
    /// Unanchored: finds "bcd" with digits, an optional dot and more digits; group 1 is total and
    /// group 2 fraction digits, e.g. "bcd12.2" gives 12 and 2.
    /// </summary>
    private static Regex regexForBCD = new Regex(@"[b][c][d]((?:\d)*)[\.]?(\d*)");

    /// <summary>
    /// Facets use -1 for absent; a later facet of one kind overwrites an earlier one, and length
    /// and maxLength share one variable. int.Parse throws on a non-integer value, which ends the
    /// update in UpdateDataColumn's catch.
    /// </summary>
    private static void manageRestriction(DataColumn dc, XmlSchemaSimpleTypeRestriction restriction)
    {
      if (null == restriction)
        return;

      if (null != restriction.Facets)
      {
        XmlSchemaObjectCollection xsoc = restriction.Facets;
        int totalDigits = -1;
        int maxLength   = -1;
        int fractionDigits = -1;
        string pattern  = string.Empty;
        foreach(XmlSchemaObject xso in xsoc)
        {
          if (xso is XmlSchemaMaxLengthFacet)
            maxLength = int.Parse(((XmlSchemaMaxLengthFacet)xso).Value.ToString());
          else if (xso is XmlSchemaLengthFacet)
            maxLength = int.Parse(((XmlSchemaLengthFacet)xso).Value.ToString());
          else if (xso is XmlSchemaPatternFacet)
            pattern = ((XmlSchemaPatternFacet)xso).Value.ToString();
          else if (xso is XmlSchemaTotalDigitsFacet)
            totalDigits = int.Parse(((XmlSchemaTotalDigitsFacet)xso).Value.ToString());
          else if (xso is XmlSchemaFractionDigitsFacet)
            fractionDigits = int.Parse(((XmlSchemaFractionDigitsFacet)xso).Value.ToString());
        }
        // A length bound becomes MaxLength on string columns; on decimal columns with no
        // totalDigits it becomes the digit count with zero fraction digits, e.g. maxLength 8 gives
        // 8 and 0.
        if (maxLength > 0)
        {
          if (typeof(string) == dc.DataType)
          {
            dc.MaxLength = maxLength;
          }
          else if (totalDigits < 0)
          {
            if (typeof(decimal) == dc.DataType ||
                typeof(SqlDecimal) == dc.DataType)
            {
              totalDigits = maxLength;
              if (fractionDigits < 0)
                fractionDigits = 0;
            }
          }
        }

        IDataColumnExtraInfoDefaultImpl di = null;

        // Precision is kept only with positive totalDigits and a known fraction count; totalDigits
        // 5 with no fractionDigits facet is dropped.
        if (totalDigits > 0 && fractionDigits >= 0)
        {
          di = new IDataColumnExtraInfoDefaultImpl
          {
            TotalDigits = totalDigits,
            FractionDigits = fractionDigits
          };
        }
        // The pattern joins the precision info object, or gets a new one when no precision was
        // kept.
        if (string.Empty != pattern)
        {
          if (null == di)
            di = new IDataColumnExtraInfoDefaultImpl(); ;
          di[PatternKey] = pattern;
        }

        // The column's extra info is left alone when neither precision nor pattern was found.
        if (null != di)
          IUpdateDataColumnDefaultImpl.SetExtraInfo(dc, di);
      }
    }

    /// <summary>
    /// Used only when there is no restriction; a type name such as "bcd10.3" makes the column
    /// decimal with 10 total and 3 fraction digits.
    /// </summary>
    private static void manageSchemaTypeName(DataColumn dc, XmlQualifiedName schemaTypeName)
    {
      if (null == schemaTypeName)
        return;
      XmlQualifiedName qn = schemaTypeName;
      string s = qn.Name;
      Match m = regexForBCD.Match(s);
      if (null != m)
      {
        if (null != m.Groups)
        {
          GroupCollection gc = m.Groups;
          int cGroup = gc.Count;
          if (cGroup > 1)
          {
            dc.DataType = typeof(decimal);
            int totalDigits = -1;
            // TryParse fails on an empty group, e.g. "bcd" with no digits, so the DataType change
            // above is then the only effect.
            if (int.TryParse(gc[1].Value, out totalDigits))
            {
              if (cGroup > 2)
              {
                int fractionDigits = -1;
                // For "bcd10", group 2 is empty, TryParse fails and no digit info is stored.
                if (int.TryParse(gc[2].Value, out fractionDigits))
                {
                  IDataColumnExtraInfoDefaultImpl di = null;
                  // A total of 0, as in "bcd0.2", stores no digit info either.
                  if (totalDigits > 0 && fractionDigits >= 0)
                  {
                    di = new IDataColumnExtraInfoDefaultImpl()
                    {
                      TotalDigits = totalDigits,
                      FractionDigits = fractionDigits
                    };
                    IUpdateDataColumnDefaultImpl.SetExtraInfo(dc, di);
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only simple types named exactly "date" or "time" are handled; the info object from
    /// GetExtraInfo(dc, true, true) is cast and changed in place, with no SetExtraInfo call
    /// afterward.
    /// </summary>
    private void manageSimpleType(DataColumn dc, XmlSchemaSimpleType simpleType)
    {
      if(null == simpleType)
        return;
      if(null == simpleType.Name)
        return;
      if("date" == simpleType.Name || "time" == simpleType.Name)
      {
        IDataColumnExtraInfoDefaultImpl di = (IDataColumnExtraInfoDefaultImpl)IUpdateDataColumnDefaultImpl.GetExtraInfo(dc, true, true);
        if("date" == simpleType.Name)
          di.TreatStringAs = TreatStringAsEnum.Date;
        else
          di.TreatStringAs = TreatStringAsEnum.Time;
      }
    }

    /// <summary>
    /// Restriction facets take precedence over the schema type name, and the simple-type check runs
    /// last in either case. With a null info (no match found), simpleType and schemaTypeName stay
    /// null and their methods return at once.
    /// </summary>
    private void updateDataColumnIfRequired(DataColumn dc, PathAndSimpleType pathAndSimpleTypeInfo)
    {
      XmlSchemaSimpleType         simpleType     = null;
      XmlSchemaSimpleTypeRestriction restriction = null;
      XmlQualifiedName            schemaTypeName = null;
      restriction = Schema.Helper.GetRestriction(pathAndSimpleTypeInfo);
      if (null != pathAndSimpleTypeInfo)
      {
        simpleType = pathAndSimpleTypeInfo.SimpleType;
        schemaTypeName = pathAndSimpleTypeInfo.SchemaTypeName;
      }
      if (null != restriction)
        manageRestriction(dc, restriction);
      else
        manageSchemaTypeName(dc, schemaTypeName);
      manageSimpleType(dc, simpleType);
    }

    /// <summary>
    /// extra picks the lookup: a PropertyNode or Type uses the type's XmlTypeAttribute namespace,
    /// null uses the method's request namespace, and any other value changes nothing.
    /// </summary>
    public void UpdateDataColumn(DataTable dt, DataColumn dc, Type colType, object extra)
    {
      try
      {
        PropertyNode parentpn = null;
        if (extra is PropertyNode)
        {
          PropertyNode pn = (PropertyNode)extra;
          // parentpn is kept so later fallbacks know the column came from a node; they skip the
          // anchored patterns and may use the grandparent's name.
          parentpn = pn.GetParentNode();
          extra = parentpn.ValueType;
        }
        if (extra is Type)
        {
          string columnName = dc.ColumnName;
          Type extraself = (Type)extra;
          IEnumerable<object> iec = extraself.GetCustomAttributes(false).Where(data => data.GetType() == typeof(System.Xml.Serialization.XmlTypeAttribute));
          // Types without XmlTypeAttribute leave the column unchanged.
          if (iec.Count() > 0)
          {
            string nameSpace = ((System.Xml.Serialization.XmlTypeAttribute)iec.First()).Namespace;
            string[] tns     = ObjectToDataSet.SplitPath(dt.TableName);
            // Only the last element from SplitPath of the table name takes part in the key and the
            // patterns.
            string tableNameLastComponent = tns[tns.Count()-1];
            // E.g. namespace "urn:x", table component "Order" and column "Id" give the key
            // "urn:x~Order.Id".
            string pathOfInterest = nameSpace + "~" + tableNameLastComponent + "." + columnName;
            PathAndSimpleType pathAndSimpleType = null;

            if (mapPathToPathAndSimpleType.ContainsKey(pathOfInterest))
            {
              pathAndSimpleType = mapPathToPathAndSimpleType[pathOfInterest];
            }
            else
            {
              List<PathAndSimpleType> lpst = mapNameSpace2SimpleTypeList.GetList(nameSpace);
              var mi = lpst.Where(data => data.Path.Contains(columnName));
              string endsWith = "." + columnName;
              // Candidates contain the column name and then must end in ".column" or equal it; for
              // "Id", "Order.Id" stays but "Order.IdList" goes.
              var pst2 = mi.Where(data => data.Path.EndsWith(endsWith) || data.Path == columnName).ToList();
              string pathToLookFor = tableNameLastComponent + "." + columnName;
              // Fallbacks run from most to least specific, each taking the first hit in list
              // order: table.column, table.item[].column, type.column, type[].column, then regex
              // forms.
              pathAndSimpleType = pst2.Where(data => data.Path.EndsWith(pathToLookFor)).FirstOrDefault();
              if (null == pathAndSimpleType)
              {
                string pathToLookFor1 = tableNameLastComponent + ".item[]." + columnName;
                pathAndSimpleType = pst2.Where(data => data.Path.EndsWith(pathToLookFor1)).FirstOrDefault();
                if (null == pathAndSimpleType)
                {
                  // Type.ToString gives the namespace-qualified type name, so the path must end in
                  // that full name plus the column.
                  string pathToLookFor2 = extraself.ToString() + "." + columnName;
                  pathAndSimpleType = pst2.Where(data => data.Path.EndsWith(pathToLookFor2)).FirstOrDefault();
                  if (null == pathAndSimpleType)
                  {
                    string pathToLookFor3 = extraself.ToString() + "[]." + columnName;
                    pathAndSimpleType = pst2.Where(data => data.Path.EndsWith(pathToLookFor3)).FirstOrDefault();
                    if (null == pathAndSimpleType)
                    {
                      if (null == parentpn)
                      {
                        // Runs only when extra was a Type itself; allows exactly one segment
                        // between table and column, e.g. "Order.Lines.Id".
                        string regPattern = "^"+tableNameLastComponent + @"[\.][^\.]+[\.]" + columnName + @"$";
                        Regex regex = new Regex(regPattern);
                        pathAndSimpleType = pst2.Where(data => getMatchCount(regex, data.Path) > 0).FirstOrDefault();
                        if (null == pathAndSimpleType)
                        {
                          regPattern = "^" + tableNameLastComponent + @"[·][^\.]+[\.][^\.]+[\.]" + columnName + @"$";
                          regex = new Regex(regPattern);
                          pathAndSimpleType = pst2.Where(data => getMatchCount(regex, data.Path) > 0).FirstOrDefault();
                        }
                      }
                      if (null == pathAndSimpleType)
                      {
                        // Not anchored at the start, so the table name may occur anywhere before
                        // ".column" with any text between, e.g. "x.Order.a.b.Id".
                        string regPattern = tableNameLastComponent + @".*[\.]" + columnName + "$";
                        Regex regex = new Regex(regPattern);
                        pathAndSimpleType = pst2.Where(data => getMatchCount(regex, data.Path) > 0).FirstOrDefault();
                        if (null == pathAndSimpleType && null != parentpn && null != parentpn.GetParentNode())
                        {
                          // Last resort for node columns: the grandparent node's name anywhere
                          // before ".column".
                          string pn2 = parentpn.GetParentNode().Name + @".*[\.]" + columnName;
                          Regex regex2 = new Regex(pn2);
                          pathAndSimpleType = pst2.Where(data => getMatchCount(regex2, data.Path) > 0).FirstOrDefault();
                        }
                      }
                    }
                  }
                }
              }

              // Stored even when null, so later calls with this key skip the search.
              mapPathToPathAndSimpleType[pathOfInterest] = pathAndSimpleType;
            }

            // Runs on cache hits as well, so each column with the same key gets the same update.
            updateDataColumnIfRequired(dc, pathAndSimpleType);
          }

        }
        else if (null == extra)
        {
          string columnName = dc.ColumnName;
          string[] tns = ObjectToDataSet.SplitPath(dt.TableName); //transformation
          // The column name is replaced by the table's last path component, so the search targets
          // the table's own element under the method, e.g. "GetOrder.order".
          columnName = tns[tns.Count() - 1];
          IEnumerable<object> iec = omi.Mi.GetCustomAttributes(false).Where(data => data.GetType() == typeof(System.Web.Services.Protocols.SoapDocumentMethodAttribute));
          // Methods without SoapDocumentMethodAttribute leave the column unchanged.
          if (iec.Count() > 0)
          {
            string nameSpace = ((System.Web.Services.Protocols.SoapDocumentMethodAttribute)iec.First()).RequestNamespace;
            string pathOfInterest = nameSpace + "~" + omi.Name + "." + columnName;
            PathAndSimpleType pathAndSimpleType = null;

            if (mapPathToPathAndSimpleType.ContainsKey(pathOfInterest))
            {
              pathAndSimpleType = mapPathToPathAndSimpleType[pathOfInterest];
            }
            else
            {
              List<PathAndSimpleType> lpst = mapNameSpace2SimpleTypeList.GetList(nameSpace);
              List<PathAndSimpleType> pst2 = lpst.Where(data => data.Path.Contains(columnName)).ToList();
              string pathToLookFor = omi.Name + "." + columnName;
              pathAndSimpleType = pst2.Where(data => (" "+data.Path).EndsWith(pathToLookFor)).FirstOrDefault();
              if (null == pathAndSimpleType)
              {
                // Fallback matches ".column" anywhere in the path, since the pattern is
                // unanchored; for column "order", "Resp.orderId" matches.
                string regPattern = ".*[\\.]" + columnName;
                Regex rx = new Regex(regPattern);
                pathAndSimpleType = pst2.Where(data => getMatchCount(rx, data.Path) > 0).FirstOrDefault();
              }

              mapPathToPathAndSimpleType[pathOfInterest] = pathAndSimpleType;
            }
            updateDataColumnIfRequired(dc, pathAndSimpleType);
          }
        }
      }
      catch (Exception)
      { }
    }
  }
}
