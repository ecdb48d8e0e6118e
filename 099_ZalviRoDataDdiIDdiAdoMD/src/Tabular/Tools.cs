using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.Tabular
{
  /// <summary>
  /// Tools for Tabular-related XML handling
  /// </summary>
  class Tools
  {
    /// <summary>
    /// Retrieve values of the "Version" attribute in the XmlReader
    /// </summary>
    /// <param name="reader">Reader</param>
    static double GetCSDLVersion(XmlReader reader)
    {
      // Parsed with the invariant culture so a version such as "1.1" reads the same on every
      // machine; a missing attribute gives null, which Convert turns into 0.
      return Convert.ToDouble(
          reader.GetAttribute("Version", "http://schemas.microsoft.com/sqlbi/2010/10/edm/extensions"),
          CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Update the database and model schemas
    /// </summary>
    /// <param name="rdr">Reader</param>
    /// <param name="eEntityContainer">Entity container</param>
    static void UpdateDatabaseAndModelFromEntityContainer(XmlReader rdr, String eEntityContainer)
    {

    }

    /// <summary>
    /// Names of the tables (entity sets) of a CSDL model
    /// </summary>
    public List<string> GetTables( XmlReader reader)
    {
      // Adding the element names to the reader's name table lets later name lookups compare
      // atomized strings.
      reader.NameTable.Add("EntityContainer");
      reader.NameTable.Add("EntitySet");
      reader.NameTable.Add("EntityType");
      reader.NameTable.Add("AssociationSet");

      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.Load(reader);

      List<string> tables = new List<string>();
      foreach (XmlElement entitySet in xmlDocument.GetElementsByTagName("EntitySet"))
      {
        tables.Add(entitySet.GetAttribute("Name"));
      }
      return tables;
    }
  }
}
