/*
 * Result of parsing a command line: each option name maps to its values, strings before the first
 * option are kept apart, and lookups can demand a value count range.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZalviRo.Core.Strings
{
    public interface ICommandLineParseResult
    {
        IDictionary<string, string[]> Options { get; }
        IList<string> FirstStringsBeforeAnyOptionIsSpecified { get; }

        bool TryGetValue(string optionName, out string[] tab, int minNumberOfValuesForOption, int maxNumberOfValuesForOption);
        bool ContainsOption(string optionName, out int numberOfValuesForOption);
        bool ContainsOption(string optionName);

        IList<string> FindUnknownOptions(IEnumerable<string> knownOptions);
    }
}
