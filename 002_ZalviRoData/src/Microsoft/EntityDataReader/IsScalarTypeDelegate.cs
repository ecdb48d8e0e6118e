/*
 * Predicate that decides whether a given Type counts as scalar.
 */
using System;

namespace ZalviRo.Data.Microsoft.EntityDataReader
{
	public delegate bool IsScalarTypeDelegate(Type t);
}
