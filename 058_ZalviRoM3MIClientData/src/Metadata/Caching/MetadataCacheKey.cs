/*
 * Identifies a metadata cache entry by a connection parameters object plus a path, and supplies
 * the comparer the cache is built on.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Data.Metadata.Caching {
	public class MetadataCacheKey {
		private class MetadataCacheKeyEqualityComparer:IEqualityComparer<MetadataCacheKey> {
			public bool Equals(MetadataCacheKey x,MetadataCacheKey y) {
				if(x==null) {
					if(y==null) { return true; }
					return false;
				}
				if(y==null) { return false; }
				// Parameters are compared with == on an interface type, which is reference
				// equality, so two parameter objects with equal values give separate entries.
				return x._path==y._path&&x._connectionParameters==y._connectionParameters;
			}

			public int GetHashCode(MetadataCacheKey obj) {
				return obj._path.GetHashCode()^obj._connectionParameters.GetHashCode();
			}
		}

		private static IEqualityComparer<MetadataCacheKey> _equalityComparer=new MetadataCacheKeyEqualityComparer();
		private IReadOnlyConnectionParameters _connectionParameters;
		private string _path;

		public static IEqualityComparer<MetadataCacheKey> EqualityComparer { get { return _equalityComparer; } }

		public MetadataCacheKey(IReadOnlyConnectionParameters connectionParameters,string path) {
			if(connectionParameters==null) {
				throw new ArgumentNullException("connectionParameters can't be null.");
			}
			_connectionParameters=connectionParameters;
			// A null path becomes empty, so null and "" address the same entry.
			_path=path??string.Empty;
		}
	}
}
