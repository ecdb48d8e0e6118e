/*
 * Adds disposal and typed export item lookup by id to IVEMExportManager.
 */
using System;

using D7VEMLib;

namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IVemExportManager : IVEMExportManager, IDisposable
    {
        IVemExportItem GetExportItem(int id);
    }

}
