/*
 * Pairs a field name with its CLR type. The nested comparer treats two definitions as equal by
 * value, so they can key a dictionary, and ToString prints missing parts as <null>.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Linq.Dynamic
{
	public class FieldDefinition : IFieldDefinition
	{
		public string FieldName { get; set; }
		public Type FieldType { get; set; }

		public override string ToString()
		{
			return "{" + (FieldName ?? "<null>") + ", " + (null == FieldType ? "<null>" : FieldType.FullName) + "}";
		}

		public class FieldDefinitionEqualityComparer : IEqualityComparer<IFieldDefinition>
		{
			public bool Equals (IFieldDefinition x, IFieldDefinition y)
			{
				return x.FieldName == y.FieldName && x.FieldType == y.FieldType;
			}

			public int GetHashCode (IFieldDefinition obj)
			{
				int n = 0;
				if (null != obj.FieldName) n = obj.FieldName.GetHashCode ();
				// XOR of the two hash codes; a null part contributes nothing, so equal definitions
				// always hash alike.
				if (null != obj.FieldType) n ^= obj.FieldType.GetHashCode ();
				return n;
			}
		}
	}
}
