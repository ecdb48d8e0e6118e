using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core.Enums
{
	// --------------------------------------------------
	public class EnumUtilities
	{
		// --------------------------------------------------
		/// <summary>
		/// Gets all the possible values of an enum
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static IList<int> GetEnumValues<T>()
		{
			// Distinct drops aliases that share a value; Convert.ToInt32 overflows for enums with
			// values past int range.
			return Enum.GetValues(typeof (T))
				.Cast<T>()
				.Select(v => Convert.ToInt32(v))
				.Distinct()
				.ToList();
		}
	}
}
