/*
 * Bit flags for SQL export that can be combined; Default is zero and the others use bits 0 to 4
 * and bit 10.
 */
using System;

namespace ZalviRo.Data
{
	[Flags]
	public enum ExportToSqlOptions
	{
		Default						= 0, 
		DropExistingTable			= 1 << 0, 
		LockTable					= 1 << 1,
		TruncateExistingTable		= 1 << 2,
		DeleteExistingTable			= 1 << 3,
		TruncateOrDeleteExistingTable = 1 << 4,
		TableLock = 1 << 10
	}
}
