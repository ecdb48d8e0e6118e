/*
 * Yields rows as object arrays along with the column descriptions that give each position its name
 * and type.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    public interface IRowsProvider : IDisposable
    {
        IEnumerable<object[]> AsEnumerable();
        IColumn[] Columns { get; }
    }
}
