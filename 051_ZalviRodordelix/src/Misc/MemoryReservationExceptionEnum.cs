/*
 * Reasons a memory reservation can fail; numbering starts at 1, so 0 is not a defined value.
 */
namespace ZalviRo.dordelix.Misc
{
	public enum MemoryReservationExceptionEnum
    {
		Generic=1,
		SizeExceedsLimit,
		SizePlusCurrentThreadSizeExceedsLimit,
		Timeout,
		Cancelled,
    }
}
