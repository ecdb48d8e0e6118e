/*
 * Catalog table entry: path, comment, type enum, a free-form Extra bag and a settable hidden flag.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic
{
	public interface IOneTableDefinition : IOneObjectDefinition
	{
		string Comment
		{
			get;
		}
		Enum Type
		{
			get;
		}
		IDictionary<object, object> Extra { get; }
		bool Hidden { get; set; }
	}
}
