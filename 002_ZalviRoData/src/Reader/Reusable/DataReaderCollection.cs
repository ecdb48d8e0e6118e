/*
 * Stores reusable readers by table name, rejecting duplicate names, and exposes them by name, by
 * position and by enumeration. Add keys each reader by its own TableName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data.Reader.Reusable
{
    public class DataReaderCollection : IEnumerable<IReusableDataReader>
    {
        private Dictionary<string, IReusableDataReader> mapName2IDataReader = new Dictionary<string, IReusableDataReader>();
        
        public IReusableDataReader this[string name] 
        {
            get { return mapName2IDataReader[name]; }
            set { 
                // Assignment never replaces an entry: a second reader under the same name throws,
                // so each name appears once.
                if (mapName2IDataReader.ContainsKey(name)) {
                    throw new Exception(name + " already exists in collection");
                }
                mapName2IDataReader[name] = value; 
            }
        }
        public void Add(IReusableDataReader dt)
        { 
            this[dt.TableName] = dt;
        }
        public int Count { get { return mapName2IDataReader.Count; } }
        /// <summary>
        /// Copies the values into a new array on every call, so positions follow the dictionary's
        /// enumeration order.
        /// </summary>
        public IReusableDataReader this[int i] { get { return mapName2IDataReader.Values.ToArray()[i]; } }


        public IEnumerator<IReusableDataReader> GetEnumerator()
        {
            return mapName2IDataReader.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mapName2IDataReader.Values.GetEnumerator();
        }
    }
}
