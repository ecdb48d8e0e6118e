/*
 * Each string conversion splits the input into value sets with ZalviRoParameters.SplitList and
 * each set into values with SplitValues. It converts every value by the parameter's data type,
 * then rebuilds with BuildValues and BuildList, so separators and nesting are kept. Dates, times
 * and numbers are parsed in one culture and formatted in the other; a value that fails to parse is
 * copied through unchanged. The DateTime overloads format a single value directly.
 */
namespace DVWEB
{
  using System;
  using System.Web;
  using System.Globalization;
  using DVBLL;

  using ZalviRo.RENRINO.Project;

  /// <summary>
  /// Converts parameter values between the stored form (DVParam formats, invariant culture) and the
  /// display form (current culture). A value may be a list of value sets. Each element is converted
  /// on its own and the structure is rebuilt with ZalviRoParameters.
  /// </summary>
  public static class DWParam
  {
    
    /// <summary>
    /// Standard .NET patterns for short date, long time, and general date with long time, all taken
    /// from the current culture. DV2Display formats with them and Display2DV parses with them, so
    /// changing one affects both directions.
    /// </summary>
    private static string DisplayDateFormat= "d";
    private static string DisplayTimeFormat = "T";
    private static string DisplayTimestampFormat = "G";

    /// <summary>
    /// With DisplayInfo false only the first value of each set is kept, so a set of three values
    /// becomes a set of one; with true every value is converted.
    /// </summary>
    public static string DV2Display(string ToConvert, DVParamDataType Type, bool DisplayInfo)
    {
      string[] lists = ZalviRoParameters.SplitList(ToConvert);
      string[] finals = new string[lists.Length];

      for(int iList = 0; iList < lists.Length; iList++)
      {
        string [] pairs = ZalviRoParameters.SplitValues(lists[iList]);
        int iElements = DisplayInfo ? pairs.Length : 1;
        string [] finalpairs = new string[iElements];

        for(int i = 0; i < iElements; i++)
        {
          try
          {
            if(Type == DVParamDataType.Date)
            {
              // A Date may be stored with or without a time part: the date pattern is tried first,
              // then the timestamp pattern, and in both cases only the date is shown.
              try
              {
                DateTime temp = DateTime.ParseExact(pairs[i], DVParam.DateFormat, CultureInfo.InvariantCulture);
                finalpairs[i] = temp.ToString(DisplayDateFormat);
              }
              catch
              {
                DateTime temp = DateTime.ParseExact(pairs[i], DVParam.TimestampFormat, CultureInfo.InvariantCulture);
                finalpairs[i] = temp.ToString(DisplayDateFormat);
              }
            }
            else if(Type == DVParamDataType.Time)
            {
              DateTime temp = DateTime.ParseExact(pairs[i], DVParam.TimeFormat, CultureInfo.InvariantCulture);
              finalpairs[i] = temp.ToString(DisplayTimeFormat);
            }
            else if(Type == DVParamDataType.Timestamp)
            {
              DateTime temp = DateTime.ParseExact(pairs[i], DVParam.TimestampFormat, CultureInfo.InvariantCulture);
              finalpairs[i] = temp.ToString(DisplayTimestampFormat);
            }
            else if(Type == DVParamDataType.Integer)
            {
              long temp = Int64.Parse(pairs[i], CultureInfo.InvariantCulture);
              finalpairs[i] = temp.ToString(CultureInfo.CurrentCulture);
            }
            else if(Type == DVParamDataType.Decimal)
            {
              // A comma is read as the decimal mark only when no dot is present: "3,5" becomes 3.5
              // and "1,234" becomes 1.234, while "1,234.5" keeps its comma, which invariant
              // parsing accepts as a group separator, giving 1234.5.
              string stemp = pairs[i];
              if (stemp.IndexOf(',') != -1 && stemp.IndexOf('.') == -1)
                stemp = stemp.Replace(',', '.');
              double temp = Double.Parse(stemp, CultureInfo.InvariantCulture);
              // The result uses the current culture, e.g. 3.5 shows as "3,5" under a culture whose
              // decimal mark is a comma.
              finalpairs[i] = temp.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
              finalpairs[i] = pairs[i];
            }
          }
          catch
          {
            // It can be IGNORE or "#" for example.
            finalpairs[i] = pairs[i];
          }
        }
        finals[iList] = ZalviRoParameters.BuildValues(finalpairs);
      }

      return ZalviRoParameters.BuildList(finals);
    }

    public static bool IsDisplaySpecial(string ToCheck)
    {
      return ZalviRoDateTimeParameter.IsDisplaySpecial(ToCheck);
    }

    public static bool IsDisplayValid(string ToCheck, DVParamDataType Type)
    {
      return true;
    }
    

    public static string Display2DV(string ToConvert, DVParamDataType Type)
    {
      string[] lists = ZalviRoParameters.SplitList(ToConvert);
      string[] finals = new string[lists.Length];

      for(int iList = 0; iList < lists.Length; iList++)
      {
        string [] pairs = ZalviRoParameters.SplitValues(lists[iList]);
        string [] finalpairs = new string[pairs.Length];
        for(int i = 0; i < pairs.Length; i++)
        {
          try
          {
            if(Type == DVParamDataType.Date)
            {
              // ParseExact with the short-date pattern requires exactly the display form; input
              // that does not match is passed through unchanged by the catch below.
              DateTime temp = DateTime.ParseExact(pairs[i], DisplayDateFormat, CultureInfo.CurrentCulture);
              finalpairs[i] = temp.ToString(DVParam.DateFormat, CultureInfo.InvariantCulture);
            }
            else if(Type == DVParamDataType.Time)
            {
              DateTime temp = DateTime.ParseExact(pairs[i], DisplayTimeFormat, CultureInfo.CurrentCulture);
              finalpairs[i] = temp.ToString(DVParam.TimeFormat, CultureInfo.InvariantCulture);
            }
            else if(Type == DVParamDataType.Timestamp)
            {
              // A timestamp entered as a date only is accepted through the short-date fallback and
              // stored at midnight of that day.
              try
              {
                DateTime temp = DateTime.ParseExact(pairs[i], DisplayTimestampFormat, CultureInfo.CurrentCulture);
                finalpairs[i] = temp.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
              }
              catch
              {
                DateTime temp = DateTime.ParseExact(pairs[i], DisplayDateFormat, CultureInfo.CurrentCulture);
                finalpairs[i] = temp.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
              }
            }
            else if(Type == DVParamDataType.Integer)
            {
              long temp = Int64.Parse(pairs[i], CultureInfo.CurrentCulture);
              finalpairs[i] = temp.ToString(CultureInfo.InvariantCulture);
            }
            else if(Type == DVParamDataType.Decimal)
            {
              // Numbers are read with the current culture's separators and written with invariant
              // ones, e.g. "3,5" typed under a comma culture is stored as "3.5".
              double temp = Double.Parse(pairs[i], CultureInfo.CurrentCulture);
              finalpairs[i] = temp.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
              finalpairs[i] = pairs[i];
            }
          }
          catch
          {
            // It can be IGNORE or "#" for example.
            finalpairs[i] = pairs[i];
          }
        }
        finals[iList] = ZalviRoParameters.BuildValues(finalpairs);
      }

      return ZalviRoParameters.BuildList(finals);
    }

    /// <summary>
    /// Formats one DateTime in stored form; Date and Time use their own patterns, and every other
    /// type, Timestamp included, uses TimestampFormat.
    /// </summary>
    public static string Display2DV(DateTime ToConvert, DVParamDataType Type)
    {
      string results;
      if(Type == DVParamDataType.Date)
      {
        results = ToConvert.ToString(DVParam.DateFormat, CultureInfo.InvariantCulture);
      }
      else if(Type == DVParamDataType.Time)
      {
        results = ToConvert.ToString(DVParam.TimeFormat, CultureInfo.InvariantCulture);
      }
      else if(Type == DVParamDataType.Timestamp)
      {
        results = ToConvert.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
      }
      else
      {
        results = ToConvert.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
      }
      return results;
    }

    /// <summary>
    /// Display counterpart of the DateTime Display2DV overload, using the current-culture patterns;
    /// types other than Date and Time get the general timestamp pattern.
    /// </summary>
    public static string Date2Display(DateTime ToConvert, DVParamDataType Type)
    {
      string results;
      if(Type == DVParamDataType.Date)
      {
        results = ToConvert.ToString(DisplayDateFormat, CultureInfo.CurrentCulture);
      }
      else if(Type == DVParamDataType.Time)
      {
        results = ToConvert.ToString(DisplayTimeFormat, CultureInfo.CurrentCulture);
      }
      else if(Type == DVParamDataType.Timestamp)
      {
        results = ToConvert.ToString(DisplayTimestampFormat, CultureInfo.CurrentCulture);
      }
      else
      {
        results = ToConvert.ToString(DisplayTimestampFormat, CultureInfo.CurrentCulture);
      }
      return results;
    }
  }
}
