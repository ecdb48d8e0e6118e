/*
 * Describes which output formats a menu item can be run in and which one is selected. Parse builds
 * the available list from the menu item's flags and the parse options, collects named "other"
 * formats, and then matches the requested keyword. When nothing matches, it falls back to a cube
 * default and finally to the first available entry. The public constructor instead rebuilds a
 * selection from a given format, label and lists, keeping the format only if the lists contain it.
 * FormatKeyword maps the selection back to a keyword of the kind Parse accepts, and the Is helpers
 * classify it, using BaseConfigFormats for named formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using DVBLL;

namespace DVWEB
{
  /// <summary>
  /// Pairs a format with its display label; the copy constructor lets the info object store its own
  /// instances instead of the caller's.
  /// </summary>
  public class DWOutputItem
  {
    public DWOutputFormat Format { get; set; }
    public string Label { get; set; }

    public DWOutputItem()
    {
      Format = DWOutputFormat.None;
      Label = null;
    }

    public DWOutputItem(DWOutputItem item)
    {
      Format = item.Format;
      Label = item.Label;
    }
  }

  public class DWOutputFormatInfo
  {
    List<DWOutputItem> _available = new List<DWOutputItem>();
    List<string> _others = new List<string>();

    public IEnumerable<DWOutputItem> AvailableFormats { get { return _available; } }
    public IEnumerable<string> OtherFormats { get { return _others; } }

    public DWOutputFormat Format { get; private set; }
    public string FormatName { get; private set; }
    public string FormatOptions { get; private set; }
    public string FormatKeyword
    {
      get
      {
        switch (Format)
        {
          case DWOutputFormat.PDF: return "PDF";
          case DWOutputFormat.HTML: return "HTML";
          case DWOutputFormat.ExcelPT: return "CUBXLSM";
          case DWOutputFormat.ExcelRoambi: return "ROAMBI";
          case DWOutputFormat.Preview: return DVOutputFormatInfo.Preview;
          // For a named format the name itself is the keyword, which Parse's default branch
          // matches against its other-format list.
          case DWOutputFormat.Others: return FormatName;
          default: return null;
        }
      }
    }

    //
    // private methods

    void InitializeDefaultFormat()
    {
      // Acts only when nothing is selected: it takes the first available entry, and if that entry
      // is Others, it takes the first named format. An empty list leaves the format at None.
      if (DWOutputFormat.None == Format && 0 < _available.Count())
      {
        Format = _available.First().Format;
        if (DWOutputFormat.Others == Format)
        {
          FormatName = _others.First();
        }
      }
    }

    //
    // constructors

    private DWOutputFormatInfo()
    {
      Format = DWOutputFormat.None;
      FormatName = null;
      FormatOptions = null;
    }

    /// <summary>
    /// True for the two Excel formats, or for a named format whose base config is XLS or XLSX; a
    /// name missing from BaseConfigFormats leaves baseFormat null, which gives false.
    /// </summary>
    public bool IsExcelFormat(DVMenuExeItem dvMenuExeItem)
    {
      string baseFormat = null;

      if (DWOutputFormat.Others == Format)
      {
        dvMenuExeItem.BaseConfigFormats.TryGetValue(FormatName, out baseFormat);
      }

      return DWOutputFormat.ExcelPT == Format || DWOutputFormat.ExcelRoambi == Format || DVOutputFormatInfo.ExcelXLS == baseFormat || DVOutputFormatInfo.ExcelXLSX == baseFormat;
    }

    /// <summary>
    /// Only named formats can be database outputs; the check goes through the name's base config
    /// entry.
    /// </summary>
    public bool IsDatabaseFormat(DVMenuExeItem dvMenuExeItem)
    {
      if (DWOutputFormat.Others == Format)
      {
        string baseFormat = null;
        dvMenuExeItem.BaseConfigFormats.TryGetValue(this.FormatName, out baseFormat);
        return DVOutputFormatInfo.Database == baseFormat;
      }
      else
      {
        return false;
      }
    }

    public bool IsTabularDataCacheUpdateFormat()
    {
      if (DWOutputFormat.Others == Format && DVOutputFormatInfo.TabularDataCacheUpdate == FormatName)
        return true;
      return false;
    }

    /// <summary>
    /// The format is kept only if some available item carries it, and the label is kept only when
    /// that format is Others and the label appears in otherFormats. Example: Others with label "X"
    /// but other formats ["Y"] falls back to None and then to the first available entry. The lists
    /// are copied either way.
    /// </summary>
    public DWOutputFormatInfo(DWOutputFormat format,
                            string formatLabel, string formatOptions,
                            IEnumerable<DWOutputItem> availableFormats,
                            IEnumerable<string> otherFormats
    )
    {
      Format = DWOutputFormat.None;
      FormatName = null;
      FormatOptions = formatOptions;

      foreach (var item in availableFormats)
      {
        if (item.Format == format)
        {
          Format = format;
        }

        _available.Add(new DWOutputItem(item));
      }

      foreach (var item in otherFormats)
      {
        if (DWOutputFormat.Others == Format && formatLabel == item)
        {
          FormatName = formatLabel;
        }

        _others.Add(item);
      }

      if (DWOutputFormat.Others == Format && null == FormatName)
      {
        Format = DWOutputFormat.None;
      }

      InitializeDefaultFormat();
    }

    //
    // parsing methods

    public static DWOutputFormatInfo Parse(
        string format, string options,
        DVMenuExeItem dvMenuExeItem,
        DWOutputFormatParseOptions parseOptions
    )
    {
      // Starts with format None and empty lists, which the steps below fill in order.
      var result = new DWOutputFormatInfo();

      // decide if preview format is allowed

      bool preview = dvMenuExeItem is DVMenuQueryItem
                    && (parseOptions & DWOutputFormatParseOptions.IncludePreview) == DWOutputFormatParseOptions.IncludePreview
                    && dvMenuExeItem.Formats.Any(s => s == DVOutputFormatInfo.Preview)
      ;
      bool includeDatabaseOutputs = (parseOptions & DWOutputFormatParseOptions.IncludeDatabaseOutputs) == DWOutputFormatParseOptions.IncludeDatabaseOutputs;
      bool owcCubeEnabled = (parseOptions & DWOutputFormatParseOptions.OWCCubeEnabled) == DWOutputFormatParseOptions.OWCCubeEnabled;
      bool cubisable = dvMenuExeItem is DVMenuCubeItem || dvMenuExeItem is DVMenuCubeOlapItem;

      // build list of available formats

      if (preview)
      {
        // Preview is added first, so whenever it is allowed it becomes the default.
        result._available.Add(new DWOutputItem() { Format = DWOutputFormat.Preview, Label = Resources.Resources.Preview });
      }

      // PDF is also offered to a non-cube item with no HTML and no named formats, so such an item
      // still has one choice; an explicit "PDF" request is honored only when the PDF flag is set.
      if (dvMenuExeItem.PDF || (!cubisable && !dvMenuExeItem.HTML && dvMenuExeItem.Formats.Count() == 0))
      {
        result._available.Add(new DWOutputItem() { Format = DWOutputFormat.PDF, Label = "PDF" });
      }

      // HTML is withheld whenever preview is offered.
      if (!preview && dvMenuExeItem.HTML)
      {
        result._available.Add(new DWOutputItem() { Format = DWOutputFormat.HTML, Label = "HTML" });
      }

      if (cubisable && dvMenuExeItem.OWCCub)
      {
        if (owcCubeEnabled)
        {
          // OWC Cube reuses the HTML format value under a different label.
          result._available.Add(new DWOutputItem() { Format = DWOutputFormat.HTML, Label = "OWC Cube" });
        }
      }

      if (cubisable)
      {
        // Offered unless OWC Cube is both configured and enabled, so every cube item gets either
        // OWC Cube or Excel Pivot Table.
        if (dvMenuExeItem.XLSMCub || !dvMenuExeItem.OWCCub || !owcCubeEnabled)
        {
          result._available.Add(new DWOutputItem() { Format = DWOutputFormat.ExcelPT, Label = "Excel Pivot Table" });
        }
      }

      if (cubisable && dvMenuExeItem.XLSMCubFormat.Roambi)
      {
        result._available.Add(new DWOutputItem() { Format = DWOutputFormat.ExcelRoambi, Label = "Excel 2007 Roambi" });
      }

      // build list of other formats

      string baseFormat;

      foreach (var item in dvMenuExeItem.Formats)
      {
        dvMenuExeItem.BaseConfigFormats.TryGetValue(item, out baseFormat);

        // Database-based formats are dropped unless IncludeDatabaseOutputs is set, and the
        // WebQuery and Preview names are never listed, whatever their case.
        if (includeDatabaseOutputs || baseFormat != DVOutputFormatInfo.Database)
        {
          if (!item.Equals(DVOutputFormatInfo.WebQuery, StringComparison.InvariantCultureIgnoreCase) &&
              !item.Equals(DVOutputFormatInfo.Preview, StringComparison.InvariantCultureIgnoreCase))
          {
            result._others.Add(item);
          }
        }
      }

      if (0 < result._others.Count())
      {
        result._available.Add(new DWOutputItem() { Format = DWOutputFormat.Others, Label = Resources.Menus.ShowParameters_Others });
      }

      // process when format is provided

      if (format != null)
      {
        // Built-in keywords match case-insensitively, but the default branch compares the original
        // string exactly; an unmatched or disallowed keyword leaves the format at None.
        switch (format.ToUpper())
        {
          case "PDF":
            if (dvMenuExeItem.PDF)
            {
              result.Format = DWOutputFormat.PDF;
            }
            break;
          case "HTML":
          // HTML4 is treated as an alias of HTML.
          case "HTML4":
            if (cubisable)
            {
              if (dvMenuExeItem.OWCCub && owcCubeEnabled)
              {
                result.Format = DWOutputFormat.HTML;
              }
            }
            else if (dvMenuExeItem.HTML)
            {
              result.Format = DWOutputFormat.HTML;
            }
            break;
          case "CUBXLSM":
            if (cubisable && dvMenuExeItem.XLSMCub)
            {
              result.Format = DWOutputFormat.ExcelPT;
            }
            break;
          case "ROAMBI":
            if (cubisable && dvMenuExeItem.XLSMCubFormat.Roambi)
            {
              result.Format = DWOutputFormat.ExcelRoambi;
            }
            break;
          default:
            // Preview is accepted only when it was offered above.
            if (preview && format == DVOutputFormatInfo.Preview)
            {
              result.Format = DWOutputFormat.Preview;
            }
            else if (result._others.Contains(format))
            {
              result.Format = DWOutputFormat.Others;
              result.FormatName = format;
            }
            break;
        }
      }

      // if cube menu item, then check for some proper default output

      if (cubisable && DWOutputFormat.None == result.Format)
      {
        // prefer OWC cube
        if (owcCubeEnabled && dvMenuExeItem.OWCCub)
        {
          // For a cube item with no valid request, OWC Cube is chosen when it is configured and
          // enabled.
          result.Format = DWOutputFormat.HTML;
        }
        // else backup with PDF
        if (!owcCubeEnabled && dvMenuExeItem.PDF)
        {
          // Reached only when OWC is disabled, so it never overrides the OWC choice; if neither
          // case applies, InitializeDefaultFormat takes the first available entry.
          result.Format = DWOutputFormat.PDF;
        }
      }

      result.InitializeDefaultFormat();
      // Options are stored as given, whatever format was chosen.
      result.FormatOptions = options;

      return result;
    }
  }
}
