/*
 * Turns the $ZalviRoOptions query value into a set of flag options and answers whether a refresh
 * was asked for. The string parser accepts either an integer bit mask or space-separated option
 * names. Names are matched case-insensitively and OR'ed together, and blank input gives no
 * options.
 */
using System;

namespace BelmeZa.ODataRequestHandler
{
    /// <summary>
    /// Parsed value of the $ZalviRoOptions query parameter; options are flags and can be combined.
    /// </summary>
    public class ZalviRoOptions
    {
        public const string QueryStringName = "$ZalviRoOptions";

        [Flags]
        public enum Options
        {
            Zero = 0,
            Refresh = 1,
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

        public static ZalviRoOptions FromZalviRoOptionsValue(Options options)
        {
            return new ZalviRoOptions(options);
        }

        public static ZalviRoOptions FromZalviRoOptionsValue(string s, bool throwOnInvalidOption = true)
        {
            Options options;

            if (string.IsNullOrWhiteSpace(s))
            {
                options = Options.Zero;
            }
            else
            {
                int r;
                if (int.TryParse(s, out r))
                {
                    // Any integer is cast as is, so "1" gives Refresh and bits with no named
                    // option are kept.
                    options = (Options)r;
                }
                else
                {
                    options = Options.Zero;
                    // Splitting on single spaces can produce empty pieces for doubled spaces; the
                    // blank check below skips them.
                    foreach (var v in s.Split(' '))
                    {
                        if (!string.IsNullOrWhiteSpace(v))
                        {
                            Options opt;
                            // Enum.TryParse also accepts a number or a comma-separated list inside
                            // one word, so "refresh" and "Zero,Refresh" both set Refresh.
                            if (Enum.TryParse(v, true, out opt))
                            {
                                options = options | opt;
                            }
                            else
                            {
                                // With throwOnInvalidOption false, unknown words are ignored and
                                // the recognised ones still apply.
                                if (throwOnInvalidOption) throw new Exception("Unknown ZalviRoOption [" + v + "]");
                            }
                        }
                    }
                }
            }

            return new ZalviRoOptions(options);
        }

        public bool RefreshAsked()
        {
            return _options.HasFlag(Options.Refresh);
        }
    }
}
