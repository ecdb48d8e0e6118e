/*
 * Turns D7Sql argument values into ERPConnect selection ranges, each of them including: single
 * values become Equals on the low value, and ranges become Between on low and high. Values are
 * written through ToString. The collection overloads only append, so existing ranges stay in
 * place.
 */
using System;

using ZalviRo.D7Sql.Arguments.Execute;
using ZalviRo.D7Sql.Arguments.Values;

using ERPConnect.Queries;

namespace ZalviRo.Sap.Client.Data.Queries.Ranges
	{
	static public class Helper
		{
		static public void UpdateRange(Range range, SingleValue value)
			{
			range.LowValue = value.Data.ToString();
			range.Option = RangeOption.Equals;
			range.Sign = Sign.Include;
			}

		static public void UpdateRange(Range range, OneValueRange oneValueRange)
			{
			range.LowValue = oneValueRange.Low.ToString();
			range.HighValue = oneValueRange.High.ToString();
			range.Option = RangeOption.Between;
			range.Sign = Sign.Include;
			}

		static public void UpdateRange(Range range, ValueRange value)
			{
			// A value range is first reduced to its single low and high pair.
			OneValueRange v= value.GetOneValueRange();
			UpdateRange(range, v);
			}

		static public void UpdateRangeCollection(RangeCollection rangeCollection, SingleValueList value)
			{
			foreach (var v in value.GetValuesList())
				rangeCollection.Add(v.ToString());
			}

		static public void UpdateRangeCollection(RangeCollection rangeCollection, SingleValue value)
			{
			Range range = new Range();
			UpdateRange(range, value);
			rangeCollection.Add(range);
			}
		static public void UpdateRangeCollection(RangeCollection rangeCollection, ValueRange value)
			{
			Range range = new Range();
			UpdateRange(range, value);
			rangeCollection.Add(range);
			}

		static public void UpdateRangeCollection(RangeCollection rangeCollection, ValueRangeList value)
			{
			foreach (OneValueRange v in value.GetValueRangeList())
				{
				Range range = new Range();
				UpdateRange(range, v);
				rangeCollection.Add(range);
				}
			}
		}
	}
