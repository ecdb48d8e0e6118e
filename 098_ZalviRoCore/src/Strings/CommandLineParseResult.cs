/*
 * Holds the outcome of one command-line parse: each option name maps to the array of values that
 * followed it, and plain strings seen before the first option are kept in order in a separate
 * list. The query methods read only the Options dictionary, so its key comparer decides how every
 * lookup treats letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Strings
{
    internal class CommandLineParseResult : ICommandLineParseResult
    {
        public IDictionary<string, string[]> Options { get; private set; }
        public IList<string> FirstStringsBeforeAnyOptionIsSpecified { get; private set; }

        /// <summary>
        /// The default false gives InvariantCultureIgnoreCase keys, so "Out" and "out" share one
        /// entry.
        /// </summary>
        public CommandLineParseResult(bool caseSensitive = false)
        {
            if(caseSensitive)
                Options = new Dictionary<string, string[]>();
            else
                Options = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);

            FirstStringsBeforeAnyOptionIsSpecified = new List<string>();
        }

        /// <summary>
        /// An absent option returns false with tab null and skips the bounds check; a present one
        /// with 3 values and a max of 2 throws ArgumentException.
        /// </summary>
        public bool TryGetValue(string optionName, out string [] tab, int minNumberOfValuesForOption, int maxNumberOfValuesForOption)
        {
            bool ret = Options.TryGetValue(optionName, out tab);
            if (ret)
            {
                if (tab.Length < minNumberOfValuesForOption)
                    throw new ArgumentException("Not enough values for option [" + optionName + "]: " + tab.Length + "."); 
                if (tab.Length > maxNumberOfValuesForOption)
                    throw new ArgumentException("Too many values for option [" + optionName + "]: " + tab.Length + ".");
            }
            return ret;
        }

        public bool ContainsOption(string optionName, out int numberOfValuesForOption)
        {
            string[] tab;
            bool ret = Options.TryGetValue(optionName, out tab);
            if (ret)
            {
                numberOfValuesForOption = tab.Length;
                return ret; 
            }
            // -1 marks an absent option, because 0 is a valid count for a flag given without
            // values.
            numberOfValuesForOption = -1;
            return ret;
        }

        public bool ContainsOption(string optionName)
        {
            int numberOfValuesForOption = -1;
            return ContainsOption(optionName, out numberOfValuesForOption);
        }

        public IList<string> FindUnknownOptions(IEnumerable<string> knownOptions)
        {
            // knownOptions.Contains uses default string equality, which is case-sensitive even
            // when the dictionary keys ignore case.
            var unknownArgs = Options.Keys.Where(data => !knownOptions.Contains(data));
            return unknownArgs.ToList();
        }
    }
}
