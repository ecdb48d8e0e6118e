using System.Collections.Generic;

internal class LookupTables
{
    internal static Dictionary<string, int> PrimaryLookup;

    internal static Dictionary<string, int> SecondaryLookup;

    internal static Dictionary<string, int> TertiaryLookup;
}
