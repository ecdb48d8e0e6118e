/*
 * Holds readers keyed by table name, with each name allowed once. Enumeration and the int indexer
 * both follow the dictionary's value order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Data.Reader.Reusable {
	public class DataReaderCollection : IEnumerable<IReusableDataReader> {
		private Dictionary<string, IReusableDataReader> mapName2IDataReader = new Dictionary<string, IReusableDataReader>();

		public IReusableDataReader this[string name] {
			get {
				return mapName2IDataReader[name];
			}
			// Assigning a name that already exists throws instead of replacing the entry, and Add
			// uses the reader's TableName as the key.
			set {
				if(mapName2IDataReader.ContainsKey(name)) {
					throw new System.Exception(name + " already exists in collection");
				}
				mapName2IDataReader[name] = value;
			}
		}

		public void Add(IReusableDataReader dt) {
			this[dt.TableName] = dt;
		}

		public int Count {
			get {
				return mapName2IDataReader.Count;
			}
		}

		/// <summary>
		/// Copies all values to an array on every call and then indexes that array.
		/// </summary>
		public IReusableDataReader this[int i] {
			get {
				return mapName2IDataReader.Values.ToArray()[i];
			}
		}

		public IEnumerator<IReusableDataReader> GetEnumerator() {
			return mapName2IDataReader.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return mapName2IDataReader.Values.GetEnumerator();
		}
	}
}
