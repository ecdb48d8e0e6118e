/*
 * Extends the COM export item interface with disposal and an enumerable form of its parameters.
 */
using System;
using System.Collections.Generic;

using D7VEMLib;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemExportItem : IVEMExportItem, IDisposable
    {
        IEnumerable<object> GetParametersAsEnumerable(VEMGetDatabaseConnectionInfos vemGetDatabaseConnectionInfos);
    }

}
