/*
 * Disposable row sources exposing field metadata plus rows; IRowsProvider yields each row as
 * strings, IRowsProvider2 as objects.
 */
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Data
{
    public interface IRowsProvider : IDisposable
    {
        IFieldInfo[] Fields { get; }
        IEnumerable<string[]> AsEnumerable();
    }

    public interface IRowsProvider2 : IDisposable
    {
        IFieldInfo[] Fields { get; }
        IEnumerable<object[]> AsEnumerable();
    }
}
