/*
 * Caches MI metadata tables (the program list, a program's transactions, a transaction's fields)
 * per connection parameters and lookup path, fetching from the server on a miss. Each Get method
 * builds a path, tries the cache, queries the matching schema table class when nothing is found,
 * and stores the result only while EnableCache is on. Cache hits hand back a copy of the stored
 * table.
 */
using ZalviRo.Core.Collections.Generic;
using System;

namespace ZalviRo.M3.MI.Client.Data.Metadata.Caching {
	public class MetadataCache:Core.Collections.Generic.Cache<MetadataCacheKey,MetadataCacheValue<SchemaDataTable>> {
		private IConnectionProvider _connectionProvider;
		public bool EnableCache { get; set; }

		/// <summary>
		/// Keys are compared through the key's own comparer; caching starts enabled.
		/// </summary>
		public MetadataCache(IConnectionProvider connectionProvider):base(MetadataCacheKey.EqualityComparer) {
			EnableCache=true;
			_connectionProvider=connectionProvider;
		}

		/// <summary>
		/// Returns null when caching is off or nothing is stored under this provider's parameters
		/// and the path.
		/// </summary>
		private SchemaDataTable LookupSchema(string path) {
			if(!EnableCache) { return null; }
			var cacheKey=new MetadataCacheKey(_connectionProvider.ConnectionParameters,path);
			var value=Lookup(cacheKey);
			if(value!=null) {
				return value.SchemaDataTable;
			}
			return null;
		}

		private T LookupSchema<T>(string path)
			where T:SchemaDataTable {
			var schemaDataTable=LookupSchema(path);
			if(schemaDataTable==null) {
				return null;
			}
			// The as-cast yields null when the cached copy is not a T.
			var dataTable=schemaDataTable.Copy() as T;
			if(dataTable==null) {
				// We can't cast to T, but we found a value in the cache. This means that
				// someone called both LookupSchema and LookupSchema<T> -> possible error if T is of a different type.
				// The offending element in the cache is dropped for this reason along with a fail safe exception throw.
				var cacheKey=new MetadataCacheKey(_connectionProvider.ConnectionParameters,path);
				// Dropping the mismatched entry lets the next call for this path fetch fresh data
				// instead of failing again.
				Remove(cacheKey);
				throw new ApplicationException("Internal Metadata Cache error: a value was found while looking for ["+path+"], but the value was not of type ["+typeof(T).Name+"].");
			}
			return dataTable;
		}

		public ProgramsDataTable GetPrograms() {
			var path=string.Empty;
			var programs=LookupSchema<ProgramsDataTable>(path);
			if(programs==null) {
				programs=ProgramsDataTable.GetSchema(_connectionProvider);
				// The freshly fetched table itself, not a copy, is what goes into the cache.
				if(EnableCache) {
					var cacheKey=new MetadataCacheKey(_connectionProvider.ConnectionParameters,path);
					this[cacheKey]=new MetadataCacheValue<SchemaDataTable> { SchemaDataTable=programs };
				}
			}
			return programs;
		}

		public TransactionsDataTable GetTransactions(string MINM) {
			var path=MINM;
			var transactions=LookupSchema<TransactionsDataTable>(path);
			if(transactions==null) {
				transactions=TransactionsDataTable.GetSchema(_connectionProvider,MINM);
				if(EnableCache) {
					var cacheKey=new MetadataCacheKey(_connectionProvider.ConnectionParameters,path);
					this[cacheKey]=new MetadataCacheValue<SchemaDataTable> { SchemaDataTable=transactions };
				}
			}
			return transactions;
		}

		public FieldsDataTable GetFields(string MINM,string TRNM,bool? inputFields=default(bool?)) {
			// Example: MINM "ABC100MI", TRNM "Get", inputFields true gives path
			// "ABC100MI.Get.True"; null leaves "ABC100MI.Get", so input-only, output-only and
			// combined lists are cached separately.
			var path=MINM+"."+TRNM;
			if(inputFields.HasValue) {
				path+="."+inputFields.Value;
			}
			var fields=LookupSchema<FieldsDataTable>(path);
			if(fields==null) {
				fields=FieldsDataTable.GetSchema(_connectionProvider,MINM,TRNM,inputFields);
				if(EnableCache) {
					var cacheKey=new MetadataCacheKey(_connectionProvider.ConnectionParameters,path);
					this[cacheKey]=new MetadataCacheValue<SchemaDataTable> { SchemaDataTable=fields };
				}
			}
			return fields;
		}
	}
}
