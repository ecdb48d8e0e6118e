/*
 * Splits an argument array into named options and their values: a token starting with "-" opens a
 * new option, and the tokens after it become its values until the next such token. Parse fills a
 * fresh CommandLineParseResult on each call. The Arguments dictionary on the instance collects
 * option names across calls, and Contains checks that dictionary. FromCommandLine parses in one
 * call and keeps leading plain strings apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace ZalviRo.Core.Strings
{
    /// <summary>
    /// Inspired from https://www.codeproject.com/Articles/24425/A-Command-Line-Parser-for-C-to-Populate-Parameter
    /// and http://codereview.stackexchange.com/questions/64958/improving-command-line-parsing-to-have-the-possibility-to-use-integers-doubles
    /// </summary>
    public class SimpleCommandLineParser
    {
        public IDictionary<string, string[]> Arguments { get; private set; }
        public bool CaseInsensitive { get; set; }

        /// <summary>
        /// Option names in the returned result are matched case-insensitively
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ICommandLineParseResult FromCommandLine(string[] args, bool caseInsensitive = false)
        {
            SimpleCommandLineParser parser = new SimpleCommandLineParser(caseInsensitive);
            var ret = parser.Parse(args,true);
            return ret;
        }

        public SimpleCommandLineParser(bool caseInsensitive = false)
        {
            this.Arguments = new Dictionary<string, string[]>(
                caseInsensitive ? StringComparer.InvariantCultureIgnoreCase : StringComparer.InvariantCulture

                    );
            
            this.CaseInsensitive = caseInsensitive;
        }

        public ICommandLineParseResult Parse(string[] args, bool dontUseFirstStringAsAnOptionIfItsNOTAnOption = true)
        {
            // The result is always built case-insensitive, whatever the constructor received, so
            // the caseInsensitive flag only affects Arguments.
            var ret = new CommandLineParseResult(caseSensitive: false);

            string currentArg = string.Empty;
            List<string> parameters = new List<string>();
            foreach (var arg in args)
            {
                // Only the first dash is stripped: "--out" is stored as "-out". A lone "-" sets
                // currentArg to empty, so the tokens after it are handled as if no option had been
                // seen.
                if (arg.StartsWith("-"))
                {
                    // The previous option's values are saved before parameters is reused. ToArray
                    // copies the list, so the Clear below leaves the stored array intact. A
                    // repeated option overwrites its earlier values.
                    if (currentArg != string.Empty)
                        ret.Options[currentArg] = parameters.ToArray();
                    parameters.Clear();
                    currentArg = arg.Substring(1);

                    // parameters was just cleared, so Arguments always receives an empty array
                    // here; it records names, not values.
                    Arguments[currentArg] = parameters.ToArray();
                }
                else
                {
                    if (currentArg == string.Empty)
                    {
                        if (dontUseFirstStringAsAnOptionIfItsNOTAnOption)
                            ret.FirstStringsBeforeAnyOptionIsSpecified.Add(arg);
                        else
                            ret.Options[arg] = new string[] { };

                    }
                    else
                        parameters.Add(arg);
                }
            }
            // Saves the last option, which no later dash token would flush. For {"in.txt", "-out",
            // "a", "b", "-v"} this gives leading strings [in.txt], out = [a, b] and v = [].
            if (currentArg != string.Empty)
                ret.Options[currentArg] = parameters.ToArray();

            return ret;
        }

        public bool Contains(string name)
        {
            return Arguments.ContainsKey(name);
        }
    }
}
