/*
 * Extra per-column metadata: digit counts, a string treatment, conversions to and from that
 * treatment, and a keyed lookup.
 */
using System;

namespace ZalviRo.Data.DataColumnExtendedProperties
{
    public interface IDataColumnExtraInfo
    {
		int TotalDigits { get; }
		int FractionDigits { get; }
		Enum TreatStringAs { get; }
		object ConvertStringFromNativeToTreatedAs(object obj);
		object ConvertStringFromTreatedAsToNative(object obj);
		object this[object key] { get; }
	}
}
