/*
 * Set of objects whose types Misc.Helper.IsTypeWritable rejects, stored as keys with value 1; null
 * counts as present, and Add ignores all other objects.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZalviRo.dordelix.Collections
{
    public class NonWritableObjectDictionary : Dictionary<object, int>, System.ICloneable
    {		
        public void Add(object o)
        {
            if (o == null) return;
			var type = o.GetType();
            if (!Misc.Helper.IsTypeWritable(type)) this[o] = 1;
		}

		public bool Has(object o)
		{
			if (o == null) return true;
			return ContainsKey(o);
		}

		// Returns true if already present; otherwise adds it and returns false
		public bool HasOrAdd(object o)
		{
			var has = Has(o);
			// Add may skip o, so a later Has call can still return false.
			if (!has)
				Add(o);
			return has;
		}

		public object Clone()
		{
			var other = new NonWritableObjectDictionary();
            other.Merge(this);
			return other;
		}
	}
}
