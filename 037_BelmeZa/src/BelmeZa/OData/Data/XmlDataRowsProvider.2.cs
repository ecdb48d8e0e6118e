/*
 * Serves rows read from an XML data file at a fixed path, together with a field list that is
 * copied to an array once at construction. Disposing only sets a flag.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.OData.Data
{
	public class XmlDataRowsProvider : IRowsProvider
	{
		private string _filePath;
		private IFieldInfo[] _fields;
		public XmlDataRowsProvider(string filePath, IList<IFieldInfo> fields)
		{
			_filePath = filePath;
			// By Using .ToArray() here, we won't repeatedly Linq in IRowsProvider subscribers.
			_fields = fields.ToArray();
		}
		public IFieldInfo[] Fields
		{
			get
			{
				return _fields;
			}
		}
		/// <summary>
		/// Calls XmlDataReader.GetRows anew on every enumeration, so each pass goes back to the
		/// file and nothing is cached here.
		/// </summary>
		public IEnumerable<string[]> AsEnumerable()
		{
			foreach (var row in XmlDataReader.GetRows(_filePath))
			{
				yield return row;
			}
		}
		private bool _disposed;
		public virtual void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
			}
		}
	}
}
