using System;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
	public interface IIntervalElement { }
	public interface IIntervalElement<T> : IIntervalElement, IIntervalElementBase<T>, IComparable<T>
	{
		T Data { get; set; }
		T GetNext(T data);
	}


	// =======================================================

	// Intention for IIntervalElementBase interfaces is to be able to access GetNext/IsNext without having any type information for the actual 'IntervalElement', while
	// we're able to make 'IsNext/GetNext' cast the Data element to a particular type via 'object' type casting (as in 'Data = (T)data')

	public interface IIntervalElementBase<T>
	{
		bool IsNext(T previous);
	}

	// =======================================================

	public abstract class IntervalElementBase<T> : IIntervalElement<object>, IComparable
	{
		public abstract T GetNext(T data);
		public abstract int CompareTo(T y);

		#region >>IIntervalElement<object> Methodz (or is it 'members'?)<<

		// converts the type of Data and previous from/to 'object' type
		object IIntervalElement<object>.Data { get { return Data; } set { Data = (T)value; } }
		public bool IsNext(T previous)
		{
			// This element follows previous only if it compares equal to the successor that
			// GetNext computes for previous.
			return CompareTo(GetNext(previous)) == 0;
		}
		bool IIntervalElementBase<object>.IsNext(object previous)
		{
			return IsNext((T)previous);
		}
		object IIntervalElement<object>.GetNext(object data)
		{
			return GetNext((T)data);
		}

		public T Data { get; set; }
		/// <summary>
		/// Public counterpart of the explicit object-typed IsNext, with the same cast to T.
		/// </summary>
		public bool IsNext(object previous)
		{
			return IsNext((T)previous);
		}
		#endregion


		#region >>IComparable Methodz<<

		// custom implementation
		int IComparable.CompareTo(object obj)
		{
			IIntervalElement<T> val2 = obj as IIntervalElement<T>;
			return (this as IComparable<T>).CompareTo(val2.Data);
		}

		int IComparable<object>.CompareTo(object obj)
		{
			// Elements route through the non-generic CompareTo; data values are compared directly.
			if (obj is IIntervalElement<T>)
				return ((IComparable)this).CompareTo(obj);
			return CompareTo((T)obj);
		}
		#endregion

	}
}
