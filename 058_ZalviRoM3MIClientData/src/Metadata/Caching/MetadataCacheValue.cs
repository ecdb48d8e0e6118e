/*
 * Wraps a cached schema table with an expiry time fixed at construction from the local clock plus
 * a number of minutes.
 */
using ZalviRo.Core.Collections.Generic;
using System;

namespace ZalviRo.M3.MI.Client.Data.Metadata.Caching {
	public class MetadataCacheValue<T>:ICacheExpiration where T:SchemaDataTable {
		public const int DefaultTTLInMinutes=10;
		public T SchemaDataTable { get; set; }
		/// <summary>
		/// Changing TTLInMinutes later does not move ExpirationTime, which is set only in the
		/// constructor.
		/// </summary>
		public int TTLInMinutes { get; set; }
		public DateTime ExpirationTime { get; private set; }

		public MetadataCacheValue():this(DefaultTTLInMinutes) { }

		public MetadataCacheValue(int ttlInMinutes=DefaultTTLInMinutes) {
			TTLInMinutes=ttlInMinutes;
			ExpirationTime=DateTime.Now.AddMinutes(ttlInMinutes);
		}

		public bool HasExpired() {
			return DateTime.Now>=ExpirationTime;
		}
	}
}
