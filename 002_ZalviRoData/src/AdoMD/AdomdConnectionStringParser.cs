using System;
using System.Collections.Generic;

namespace ZalviRo.Data.AdoMD
{
	/// <summary>
	/// Parses an ADO.NET OLAP connection string into a Dictionary for easy access to key/value pairs.
	/// </summary>
	public class AdomdConnectionStringParser
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public AdomdConnectionStringParser(string connectionString)
		{
			// Null, empty and whitespace-only strings are all rejected here.
			if (string.IsNullOrWhiteSpace(connectionString))
				throw new ArgumentException("Connection string cannot be null or empty.");

			var parts = connectionString.Split(';');
			foreach (var part in parts)
			{
				var trimmedPart = part.Trim();
				if (string.IsNullOrWhiteSpace(trimmedPart))
					continue;

				// Splits at the first '=' only, so values may contain '='. For example,
				// "Password=a=b" yields the value "a=b".
				var keyValue = trimmedPart.Split(new[] { '=' }, 2);
				// A non-empty part with no '=' throws FormatException.
				if (keyValue.Length != 2)
					throw new FormatException($"Invalid connection string part: '{part}'");

				var key = keyValue[0].Trim();
				var value = keyValue[1].Trim();

				// Keys compare case-insensitively, and when a key repeats the last value wins.
				_values[key] = value;
			}
		}

		/// <summary>
		/// Gets the value for the specified key, or null if the key was not found.
		/// </summary>
		public string this[string key] => _values.TryGetValue(key, out var value) ? value : null;

		/// <summary>
		/// The server name (supports both "Data Source" and "Server" keys).
		/// </summary>
		public string DataSource => this["Data Source"] ?? this["Server"];

		/// <summary>
		/// The catalog/database name (supports both "Initial Catalog" and "Catalog" keys).
		/// </summary>
		public string InitialCatalog => this["Initial Catalog"] ?? this["Catalog"];

		/// <summary>
		/// Gets all parsed key/value pairs (read-only).
		/// </summary>
		public IReadOnlyDictionary<string, string> AllValues => _values;
	}
}
