/*
 * Turns hierarchy member rows into indented captions. ManageHierarchyData splits each row's
 * MemberName and ParentUniqueName into a name and a hierarchy part. SetData then updates a stack
 * of node names running from the root down to the current parent. GetIndentCountForCurrentData
 * derives the depth from that stack, and ToString puts depth times spacesByLevel copies of
 * StringIndent before the caption. State carries over between calls, so rows must come one at a
 * time with each node after its parent, and Clear resets it. The static test methods run the
 * built-in sample table through this path and print the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.Sap.Client.Data.Cubes.Extract
{
  internal class HierarchiesIndentHelper
  {
    /// <summary>
    /// Number of StringIndent copies per depth level; 2 by default.
    /// </summary>
    int spacesByLevel;
    public string Caption { get; set; }
    /// <summary>
    /// The text repeated for each indent unit; a single space unless changed.
    /// </summary>
    public string StringIndent { get; set; }
    /// <summary>
    /// Set by SetData when the current row is itself a hierarchy node and so was pushed onto
    /// levels.
    /// </summary>
    bool currentIsHierarchyLevel;
    /// <summary>
    /// Names of the hierarchy nodes from the root to the latest node still on the current path;
    /// only nodes are stored, never leaf members.
    /// </summary>
    List<string> levels = new List<string>();

    public HierarchiesIndentHelper()
    {
      this.spacesByLevel = 2;
      this.StringIndent = " ";
    }

    public HierarchiesIndentHelper(int spacesByLevel)
    {
      this.spacesByLevel = spacesByLevel;
      this.StringIndent = " ";
    }

    public void Clear()
    {
      this.levels.Clear();
    }

    /// <summary>
    /// Rebuilds the node stack for one row. An empty parent name starts a new root, a parent found
    /// on the stack cuts off everything after it, and an unknown parent empties the stack. A row
    /// with a non-empty hierarchy part is a node and is pushed on top.
    /// </summary>
    public void SetData(string parentName, string parentHierPart, string dataName, string dataHierPart, string dataTextToDisplay)
    {
      if (parentName == string.Empty)
      {
        this.levels.Clear();
      }
      else
      {
        // IndexOf takes the first match, so if a name occurs twice on the stack the earlier
        // position wins.
        int index = this.levels.IndexOf(parentName);
        if (index >= 0)
        {
          // Example: levels [A, B, C] with parent B gives index 2, and the range from 2 on is
          // removed, leaving [A, B]; when the parent is already on top, index equals Count and
          // nothing is removed.
          index++;
          if (index < this.levels.Count)
          {
            this.levels.RemoveRange(index, this.levels.Count - index);
          }
        }
        else
        {
          this.levels.Clear();
        }
      }

      // A non-empty hierarchy part, such as 0HIER_NODE in the sample data, marks a node; a member
      // whose part is empty is a leaf and is not pushed.
      if (dataHierPart != string.Empty)
      {
        this.levels.Add(dataName);
        this.currentIsHierarchyLevel = true;
      }
      else
      {
        this.currentIsHierarchyLevel = false;
      }

      this.Caption = dataTextToDisplay;
    }

    /// <summary>
    /// Depth is the stack size, minus one when the current row is a node, since that node's own
    /// name was just pushed. Sample trace: the root node LES AUTRES gives [LES AUTRES] and depth 0,
    /// and its child node GERMAN &amp; JAPAN gives depth 1. A leaf whose parent is GERMAN &amp;
    /// JAPAN cuts the stack back to those two and gets depth 2, or four spaces with the defaults.
    /// </summary>
    public int GetIndentCountForCurrentData()
    {
      var ret = this.levels.Count;
      if (currentIsHierarchyLevel)
      {
        ret--;
      }

      return ret;
    }

    /// <summary>
    /// Reads the MemberName, ParentUniqueName and MemberCaption columns, the same names
    /// ColumnsBrowser gives its lookup columns; a row without one of them makes the row indexer
    /// throw.
    /// </summary>
    public void ManageHierarchyData(System.Data.DataRow row)
    {
      string dataHierPart;
      var dataName = ExtractInfosFromMemberName(row["MemberName"].ToString(), out dataHierPart);
      string parentHierPart;
      var parentName = ExtractInfosFromParentUniqueName(row["ParentUniqueName"].ToString(), out parentHierPart);

      var caption = row["MemberCaption"].ToString();
      this.SetData(parentName, parentHierPart, dataName, dataHierPart, caption);
    }

    /// <summary>
    /// MemberName has a fixed-width layout: the first 32 characters are the member name and the
    /// next 32 the hierarchy part, both trimmed. Example: LES AUTRES padded with spaces to 32
    /// characters and followed by 0HIER_NODE yields LES AUTRES and 0HIER_NODE.
    /// </summary>
    public static string ExtractInfosFromMemberName(string memberName, out string hierarchyPart)
    {
      var ret = ZalviRo.dordelix.Strings.Helper.SmartSubString(memberName, 0, 32).Trim();
      hierarchyPart = ZalviRo.dordelix.Strings.Helper.SmartSubString(memberName, 32, 32).Trim();
      return ret;
    }
    
    /// <summary>
    /// ParentUniqueName has two bracketed parts joined by a dot. Everything after the first dot is
    /// taken, its opening bracket is skipped, and the next 32 characters become the parent name.
    /// From position 33 comes the hierarchy part, whose last character, the closing bracket, is
    /// then dropped, so the sample parent LES AUTRES yields 0HIER_NODE.
    /// </summary>
    public static string ExtractInfosFromParentUniqueName(string parentUniqueName, out string hierarchyPart)
    {
      const char separatorAsChar = '.';
      var nDot = parentUniqueName.IndexOf(separatorAsChar);
      var messyRet = ZalviRo.dordelix.Strings.Helper.SmartSubString(parentUniqueName, nDot + 1, 255).Trim();
      var ret = ZalviRo.dordelix.Strings.Helper.SmartSubString(messyRet, 1, 32).Trim();
      hierarchyPart = ZalviRo.dordelix.Strings.Helper.SmartSubString(messyRet, 33, 33).Trim();
      hierarchyPart = ZalviRo.dordelix.Strings.Helper.SmartSubString(hierarchyPart, 0, hierarchyPart.Length - 1);
      return ret;
    }

    /// <summary>
    /// Feeds every sample row through ManageHierarchyData and writes each indented caption to the
    /// console, one line per row.
    /// </summary>
    public static void Test()
    {
      var data = new HierarchiesIndentHelper();

      foreach (System.Data.DataRow row in GetHierarchyTestData().Rows)
      {
        data.ManageHierarchyData(row);
        System.Console.WriteLine(data.ToString());
      }
    }

    /// <summary>
    /// Prints the parsed parent name and part, the member name and part, and the caption for each
    /// sample row, without touching any indent state.
    /// </summary>
    public static void TestExtractInfos()
    {
      var data = new HierarchiesIndentHelper();

      foreach (System.Data.DataRow row in GetHierarchyTestData().Rows)
      {
        string dataHierPart;
        var dataName = ExtractInfosFromMemberName(row["MemberName"].ToString(), out dataHierPart);
        string parentHierPart;
        var parentName = ExtractInfosFromParentUniqueName(row["ParentUniqueName"].ToString(), out parentHierPart);
        var caption = row["MemberCaption"].ToString();

        System.Console.WriteLine("/parent:" + parentName + ";" + parentHierPart + "/data:" + dataName + ";" + dataHierPart + ";" + caption);
      }
    }

    /// <summary>
    /// Builds the sample table of three root nodes, each followed by its members, with nodes nested
    /// two deep under the first root. The same leaf JL appears under two different parents, which
    /// exercises cutting the stack back. Node names are space-padded to 32 characters so the
    /// hierarchy part starts at position 32.
    /// </summary>
    public static System.Data.DataTable GetHierarchyTestData()
    {
      var testdata = new System.Data.DataTable("testdata");

      testdata.Columns.Add("MemberName", typeof(string));
      testdata.Columns.Add("UniqueName", typeof(string));
      testdata.Columns.Add("ParentUniqueName", typeof(string));
      testdata.Columns.Add("MemberCaption", typeof(string));

      testdata.Rows.Add(new object[] { "LES AUTRES                      0HIER_NODE", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "", "les autres" });
      testdata.Rows.Add(new object[] { "GERMAN & JAPAN                  0HIER_NODE", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[GERMAN & JAPAN                  0HIER_NODE]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "German & Japan" });
      testdata.Rows.Add(new object[] { "JAPAN ONLYYYYYYYYYYYYYYYYYYYYYYZ0HIER_NODE", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[JAPAN ONLYYYYYYYYYYYYYYYYYYYYYYZ0HIER_NODE]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[GERMAN & JAPAN                  0HIER_NODE]", "Japan Only" });
      testdata.Rows.Add(new object[] { "JL", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[JL]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[JAPAN ONLYYYYYYYYYYYYYYYYYYYYYYZ0HIER_NODE]", "Japan Airlines" });
      testdata.Rows.Add(new object[] { "JL", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[JL]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[GERMAN & JAPAN                  0HIER_NODE]", "Japan Airlines" });
      testdata.Rows.Add(new object[] { "LH", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LH]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[GERMAN & JAPAN                  0HIER_NODE]", "Lufthansa" });
      testdata.Rows.Add(new object[] { "BA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[BA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "British Airways" });
      testdata.Rows.Add(new object[] { "CO", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[CO]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Continental Airlines" });
      testdata.Rows.Add(new object[] { "DL", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[DL]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Delta Airlines" });
      testdata.Rows.Add(new object[] { "FJ", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[FJ]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Air Pacific" });
      testdata.Rows.Add(new object[] { "NG", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[NG]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Lauda Air" });
      testdata.Rows.Add(new object[] { "NW", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[NW]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Northwest Airlines" });
      testdata.Rows.Add(new object[] { "QF", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[QF]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Qantas Airways" });
      testdata.Rows.Add(new object[] { "SA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[SA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "South African Air." });
      testdata.Rows.Add(new object[] { "SQ", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[SQ]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Singapore Airlines" });
      testdata.Rows.Add(new object[] { "SR", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[SR]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "Swiss" });
      testdata.Rows.Add(new object[] { "UA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[UA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LES AUTRES                      0HIER_NODE]", "United Airlines" });

      testdata.Rows.Add(new object[] { "TEST1                           0HIER_NODE", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "", "start with A" });
      testdata.Rows.Add(new object[] { "AB", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[AB]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "Air Berlin" });
      testdata.Rows.Add(new object[] { "AC", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[AC]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "Air Canada" });
      testdata.Rows.Add(new object[] { "AF", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[AF]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "Air France" });
      testdata.Rows.Add(new object[] { "AZ", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[AZ]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "Alitalia" });
      testdata.Rows.Add(new object[] { "AA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[AA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[TEST1                           0HIER_NODE]", "American Airlines" });

      testdata.Rows.Add(new object[] { "REST_H                          1HIER_REST", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "", "Not Assigned Carrier ID (s)" });
      testdata.Rows.Add(new object[] { "#", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[#]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "Not assigned" });
      testdata.Rows.Add(new object[] { "A", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[A]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "A" });
      testdata.Rows.Add(new object[] { "Z", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[Z]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "Z" });
      testdata.Rows.Add(new object[] { "ZC", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[ZC]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "ZC" });
      testdata.Rows.Add(new object[] { "ME", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[ME]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "ME" });
      testdata.Rows.Add(new object[] { "DA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[DA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "DA" });
      testdata.Rows.Add(new object[] { "DZ", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[DZ]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "DZ" });
      testdata.Rows.Add(new object[] { "JA", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[JA]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "JA" });
      testdata.Rows.Add(new object[] { "LL", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[LL]", "[ZCARR_ID                      ZCARR_ID_HIERARCHY1].[REST_H                          1HIER_REST]", "LL" });
     
      return testdata;
    }
     
    /// <summary>
    /// Indent length is depth times spacesByLevel, each unit one StringIndent, and a null caption
    /// prints as empty text. Example: depth 3 with the defaults gives six spaces before the
    /// caption.
    /// </summary>
    public override string ToString()
    {
      if (this.levels.Count < 0)
      {
        return string.Empty;
      }

      var ret = new StringBuilder();
      for (var n = 0; n < this.GetIndentCountForCurrentData() * this.spacesByLevel; n++)
      {
        ret.Append(this.StringIndent);
      }

      ret.Append(Converter.EmptyStringIfNull(this.Caption));
      return ret.ToString();
    }
  }
}
