/*
 * Parses and holds the request's $ZalviRoOptions flags. A numeric string is cast straight to the
 * flags; otherwise space-separated names are matched case-insensitively and combined with OR.
 * RefreshAsked then tests the Refresh bit.
 */
using System;
using System.Linq;

namespace BelmeZa.ODataRequestHandler
{
  public class ZalviRoOptions
  {
    public const string QueryStringName = "$ZalviRoOptions";

    [Flags]
    public enum Options
    {
      Zero = 0x0,
      Refresh = 0x01,
    }

    private Options _options;

    public Options GetOptions()
    {
      return _options;
    }

    public ZalviRoOptions(Options options)
    {
      _options = options;
    }

    /// <summary>
    /// Creates a instance from a value.
    /// </summary>
    /// <param name="options"></param>
    /// <returns></returns>
    public static ZalviRoOptions FromZalviRoOptionsValue(Options options)
    {
      var zalviroOptions = new ZalviRoOptions(options);
      return zalviroOptions;
    }

    /// <summary>
    /// Creates a instance from a string.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static ZalviRoOptions FromZalviRoOptionsValue(string s, bool throwOnInvalidOption = true)
    {
      Options options = Options.Zero;

      if (!string.IsNullOrWhiteSpace(s))
      {
        int numericOptions;
        // Numbers are cast without range checks, so "5" yields a value with bits beyond Refresh
        // set, and RefreshAsked still returns true because bit 0x01 is set.
        if (int.TryParse(s, out numericOptions))
        {
          options = (Options)numericOptions;
        }
        else
        {
          //splits s with spaces.
          string[] splittedOptionsList = s.Split(' ');
          foreach (string option in splittedOptionsList)
          {
            if (!string.IsNullOrWhiteSpace(option))
            {
              Options optionResult;
              // "refresh" gives Refresh, and "Zero  Refresh" also gives Refresh because the empty
              // token from the double space is skipped. "Foo" throws unless throwOnInvalidOption
              // is false, in which case it is ignored.
              if (Enum.TryParse(option, true, out optionResult))
              {
                options |= optionResult;
              }
              else
              {
                if (throwOnInvalidOption)
                {
                  throw new Exception("Unknown ZalviRoOption [" + option + "]");
                }
              }
            }
          }
        }
      }

      return new ZalviRoOptions(options);
    }

    public bool RefreshAsked()
    {
      bool result = _options.HasFlag(ZalviRoOptions.Options.Refresh);
      return result;
    }
  }
}
