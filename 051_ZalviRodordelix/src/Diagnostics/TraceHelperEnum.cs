/*
 * Flag enums for trace levels and options; both level enums use ulong storage, but their All value
 * sets only the low 32 bits.
 */
using System;
using System.Collections.Concurrent;

namespace ZalviRo.dordelix.Diagnostics
{
    [Flags]
    public enum TraceMainLevelEnum:ulong 
	{
		Zero			= 0,		
		All				= uint.MaxValue,
	}
    [Flags]
    public enum TraceSubLevelEnum:ulong
    {
        Zero = 0,
        All = uint.MaxValue,
	}
    [Flags]
    public enum TraceHelperEnum: int //!! so far up to 16 bits
    {
        Zero = 0,
        IncludeDate= 1,
        IncludeTID = 2,
        All = ushort.MaxValue,
    }
}
