namespace ZalviRo.Core.Collections.Generic
{
	//
	// To create a new type of interval, do the following:
	//
	// 0) Optional: create a new base class for interface with 'DataType' being the element type the interval holds
	// 1) Create a new IIntervalElement<DataType> class for the endpoints (low+high) of the interval
	// 2) Create a new IInterval<DataType> class that holds the above class, and a few additional methods (if 0 was not configured)
	//

	public class Interval<T, TIntervalElement> : IntervalBase<T, TIntervalElement>, IInterval<T, TIntervalElement>, IIntervalElementBase<TIntervalElement>
		where TIntervalElement : IIntervalElement<T>, new()
	{
		public Interval(T low, T high)
		{
			// Two separate element instances are needed; reusing one would leave Low and High
			// sharing the object, both holding high.
			TIntervalElement val = new TIntervalElement();
			val.Data = low;
			Low = val;
			val = new TIntervalElement();
			val.Data = high;
			High = val;
		}

		public Interval(TIntervalElement low, TIntervalElement high)
		{
			// The given instances are stored as they are, and low is not checked against high.
			Low = low;
			High = high;
		}

	}
}
