/*
 * Exposes parsed command-line options as names mapped to value arrays, along with the strings that
 * come before the first option.
 */
using System.Collections.Generic;

namespace ZalviRo.Core.Strings
{
    public interface ICommandLineParseResult
    {
        IDictionary<string, string[]> Options { get; }

        // ReSharper disable once UnusedMember.Global
        IList<string> FirstStringsBeforeAnyOptionIsSpecified { get; }

        /// <summary>
        /// Succeeds only when the option's value count lies within the given minimum and maximum.
        /// </summary>
        bool TryGetValue(string optionName, out string[] tab, int minNumberOfValuesForOption, int maxNumberOfValuesForOption);
        bool ContainsOption(string optionName, out int numberOfValuesForOption);
        bool ContainsOption(string optionName);

        IList<string> FindUnknownOptions(IEnumerable<string> knownOptions);
    }
}
