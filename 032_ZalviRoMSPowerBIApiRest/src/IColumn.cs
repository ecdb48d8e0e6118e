/*
 * Describes one column by its name and .NET type; Column implements it.
 */
using System;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    public interface IColumn
    {
        string Name { get; set; }
        Type Type { get; set; }
    }

}
