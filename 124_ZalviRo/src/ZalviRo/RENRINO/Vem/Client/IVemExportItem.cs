/*
 * Extends the COM export item interface with disposal and parameter enumeration using connection
 * infos.
 */
using D7VEMLib;
using System;
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemExportItem: IVEMExportItem, IDisposable
    {
        IEnumerable<object> GetParametersAsEnumerable(VEMGetDatabaseConnectionInfos vemGetDatabaseConnectionInfos);        
    }
}
