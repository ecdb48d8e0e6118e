/*
 * Key made of a method name and an extra string. It compares both parts with ordinal string
 * equality and hashes their concatenation. The type and its nested comparer hold the same logic,
 * and the static EqualityComparer property shares one nested instance.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	/// <summary>
	/// Object.Equals and GetHashCode aren't overridden, so a dictionary keyed by this type must be
	/// given a comparer or it uses reference equality.
	/// </summary>
	internal class NeededTablesAndCritsByMethodKey : IEqualityComparer<NeededTablesAndCritsByMethodKey>
	{
		public string MethodName
		{
			get;
			set;
		}

		public string Extra
		{
			get;
			set;
		}

		private static readonly IEqualityComparer<NeededTablesAndCritsByMethodKey> equalityComparer = new EqualityComparerImpl();
		public static IEqualityComparer<NeededTablesAndCritsByMethodKey> EqualityComparer
		{
			get
			{
				return equalityComparer;
			}
		}
		internal class EqualityComparerImpl : IEqualityComparer<NeededTablesAndCritsByMethodKey>
		{
			#region IEqualityComparer<NeededTablesAndCritsByMethodKey> Membres

			bool IEqualityComparer<NeededTablesAndCritsByMethodKey>.Equals(NeededTablesAndCritsByMethodKey x, NeededTablesAndCritsByMethodKey y)
			{
				return x.MethodName == y.MethodName && x.Extra == y.Extra;
			}

			int IEqualityComparer<NeededTablesAndCritsByMethodKey>.GetHashCode(NeededTablesAndCritsByMethodKey obj)
			{
				// Pairs such as (ab, c) and (a, bc) share a hash, but Equals still tells them
				// apart.
				return (obj.MethodName + obj.Extra).GetHashCode();
			}

			#endregion
		}

		#region IEqualityComparer<NeededTablesAndCritsByMethodKey> Membres

		public bool Equals(NeededTablesAndCritsByMethodKey x, NeededTablesAndCritsByMethodKey y)
		{
			return x.MethodName == y.MethodName && x.Extra == y.Extra;
		}

		public int GetHashCode(NeededTablesAndCritsByMethodKey obj)
		{
			return (obj.MethodName + obj.Extra).GetHashCode();
		}

		#endregion
	}
}
