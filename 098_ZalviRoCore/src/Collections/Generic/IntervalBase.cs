/*
 * Interfaces and a base class for intervals bounded by Low and High endpoint elements, with
 * membership and adjacency tests handed to the endpoints' own comparisons.
 */
using System;

namespace ZalviRo.Core.Collections.Generic
{
	public interface IInterval
	{
	}

	// =======================================================

	public interface IInterval<T, TIntervalElement> : IInterval
		where TIntervalElement : IIntervalElement<T>
	{
		TIntervalElement Low { get; set; }
		TIntervalElement High { get; set; }

		bool IsNext(TIntervalElement previous);
		bool IsInInterval(T data);
	}

	// =======================================================

	public abstract class IntervalBase<T, TIntervalElement>
		where TIntervalElement : IIntervalElement<T>, new()
	{
		public TIntervalElement Low { get; set; }
		public TIntervalElement High { get; set; }


		public bool IsNext(TIntervalElement previous)
		{
			// True when this interval's low endpoint is the successor of previous's data, so the
			// two intervals sit back to back.
			return Low.IsNext(previous.Data);
		}

		public bool IsInInterval(T data)
		{
			// Both ends are inclusive: for [1:5], data 1 and 5 pass, and 0 and 6 fail.
			return Low.CompareTo(data) <= 0 && High.CompareTo(data) >= 0;
		}


		private static string TToString(T t)
		{
			// Lets ToString show an unset endpoint, as in "[null:5]".
			if (t == null)
				return "null";
			else
				return t.ToString();
		}

		public override string ToString()
		{
			// intended for things like date intervals
			return "[" + TToString(Low.Data) + ":" + TToString(High.Data) + "]";
		}
	}

}
