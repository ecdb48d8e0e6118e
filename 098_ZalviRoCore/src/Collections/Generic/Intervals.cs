/*
 * Specializes IntervalsWithData with NoIntervalData as its data type and allows the same key to be
 * added more than once. Test runs adds, merges, sorting and lookups on integers and discards every
 * result.
 */
using ZalviRo.Core.Diagnostics;
using ZalviRo.Core.Linq;
using ZalviRo.Core.Threading.Parallel;
using ZalviRo.Core.Threading;

namespace ZalviRo.Core.Collections.Generic
{
	public class Intervals<T, TIntervalElement> : IntervalsWithData<T, TIntervalElement, NoIntervalData>
		where TIntervalElement : IIntervalElement<T>, new()
	{
		public Intervals()
			: base()
		{
			// Runs after the base constructor, so it overrides whatever value the base constructor
			// assigned.
			this.AllowAddSameKey = true;
		}

		public static void Test()
		{
			var intervals = new Intervals<int, IntIntervalElement>();
			intervals.Add( 6 );
			intervals.ToString();
			intervals.Add( 7 );
			intervals.Add( 4 );
			intervals.Add( 3 );
			intervals.GetSortedIntervalsList();
			intervals.Merge();
			intervals.Add( 5 );
			intervals.Merge();
			intervals.Add( 9 );
			intervals.Merge();
			intervals.ContainsKey( 14 );
			intervals.ContainsKey( 7 );
		}
	}
}
