/*
 * Carries a selection parameter's ABAP type, kind, obligatory and no-display flags and ranges;
 * ColumnsBrowser stores one in each parameter column.
 */
using ERPConnect;
using ERPConnect.Queries;

namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	public class SelectionParameterInformation
		{
		public string AbapType { get; set; }
		public Kind Kind { get; set; }
		public bool Obligatory { get; set; }
		public bool NoDisplay { get; set; }
		public RangeCollection Ranges { get; set; }
		}
	}
