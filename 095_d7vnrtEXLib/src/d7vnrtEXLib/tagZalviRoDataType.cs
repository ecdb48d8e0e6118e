/*
 * COM column data type codes. The values are explicit and sparse (0, 2, 4, 5, 7, 8, 9).
 */
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoDataType")]
	public enum tagZalviRoDataType
	{
		d7tUnknown,
		d7tString = 2,
		d7tLong = 4,
		d7tDouble = 5,
		d7tDate = 7,
		d7tTime = 8,
		d7tTimeStamp = 9
	}
}
